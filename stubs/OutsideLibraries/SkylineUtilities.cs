// Stand-in for the outside utilities library, which no registry serves: only the path members
// that the file fetcher utilities call.
using System;
using System.IO;

namespace NationalInstruments.Skyline.SkylineUtilities
{
    /// <summary>
    /// Settings constants.
    /// </summary>
    public static class SettingsConstants
    {
        /// <summary>
        /// Name of the default output folder.
        /// </summary>
        public const string DefaultOutputDirectoryName = "Output";
    }

    /// <summary>
    /// Path constants.
    /// </summary>
    public static class SkylinePathConstants
    {
        /// <summary>
        /// Folder of the application's data under the user's local application data.
        /// </summary>
        public static readonly string ApplicationDataDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "FileFetcherUtilities");
    }

    /// <summary>
    /// Path utilities.
    /// </summary>
    public static class PathUtilities
    {
        /// <summary>
        /// Creates a folder and its parents; throws on a bad path.
        /// </summary>
        /// <param name="path">Path of the folder</param>
        public static void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }
    }
}
