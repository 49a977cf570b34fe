namespace NationalInstruments.Internal
{
    class NIAssemblyInfo
    {
        public const string Version = "21.1.0.0";
        public const string ReadableFileVersion = "21.1.0f13";
        public const string FileVersion = "21.1.0.49165";
    }
}
