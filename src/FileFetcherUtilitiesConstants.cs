namespace NationalInstruments.Skyline.FileFetcherUtilities
{
    /// <summary>
    /// File Fetcher service constants
    /// </summary>
    public static class FileFetcherUtilitiesConstants
    {
        /// <summary>
        /// Same name that the error codes are registered under.
        /// </summary>
        public const string FileFetcherServiceName = "FileFetcher";
    }
}
