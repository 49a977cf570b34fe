/*
 * Maps file names to paths inside a local cache folder on disk. TrySetConfiguration must run
 * first, since it sets CachePath, which GetPathInCache and GetTempFolderInstanceInCachePath build
 * on; both pass names through SplitPath, which moves the last LocalCacheSuffixLength characters
 * into a parent folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.SkylineUtilities;

namespace NationalInstruments.Skyline.FileFetcherUtilities
{
    /// <summary>
    /// File system backed implementation of file fetcher
    /// </summary>
    public class FileSystemBackingFolder : IFileFetcherBacking
    {
        private const string StandardFileName = "file";

        /// <inheritdoc />
        public string CachePath { get; set; }

        /// <inheritdoc />
        public int LocalCacheSuffixLength { get; set; } = 2;

        /// <inheritdoc />
        public Error TrySetConfiguration(Dictionary<string, string> section)
        {
            // A negative configured length is clamped to 0, which selects the single "0" parent
            // folder in SplitPath; a missing key keeps the current value.
            LocalCacheSuffixLength = Math.Max(0, ConfigurationManagerService.GetValue(section, "LocalFileCache.LocalFileCacheSubFolderLength", LocalCacheSuffixLength));

            var outputPath = ConfigurationManagerService.GetValue(section, "OutputPath", SettingsConstants.DefaultOutputDirectoryName);
            // A relative output path is placed under the application data directory.
            if (!Path.IsPathRooted(outputPath))
            {
                outputPath = Path.Combine(SkylinePathConstants.ApplicationDataDirectory, outputPath);
            }

            CachePath = Path.Combine(outputPath, "FileFetcher", "LocalFileCache");

            // Ensure that the folder is there. Throws an exception on bad settings
            PathUtilities.CreateDirectory(CachePath);

            return null;
        }

        /// <inheritdoc />
        public string GetPathInCache(string fileName, string extension)
        {
            var topAndBottom = SplitPath(fileName);
            // With suffix length 2, name "abcdef" and extension ".csv" give
            // CachePath/ef/abcd.csv/file.csv.
            return Path.Combine(CachePath, topAndBottom + extension, StandardFileName + extension);
        }

        /// <inheritdoc />
        public string GetTempFolderInstanceInCachePath()
        {
            var guid = Guid.NewGuid().ToString();
            // Each call takes a fresh GUID, so every call gets its own folder, ending in .temp.
            var folderName = SplitPath(guid) + ".temp"; // adding Guid splits the file name. This is OK. The splits file names by design are suffixed but YOLO
            return Path.Combine(CachePath, folderName);
        }

        public string SplitPath(string fileName)
        {
            var fileLength = fileName.Length;

            var topDirPath = string.Empty;
            var bottomDirPath = fileName;

            switch (LocalCacheSuffixLength)
            {
                case 0:
                    bottomDirPath = fileName;
                    // Length 0 puts every name under one folder named "0".
                    topDirPath = "0";
                    break;
                default:
                    // pathological cases
                    if (fileLength <= LocalCacheSuffixLength)
                    {
                        // A name no longer than the suffix length is used for both levels, so "ab"
                        // gives ab/ab.
                        return Path.Combine(fileName, fileName);
                    }

                    var topDirLength = fileLength - LocalCacheSuffixLength;

                    topDirPath = fileName.Substring(topDirLength, LocalCacheSuffixLength);
                    bottomDirPath = fileName.Substring(0, topDirLength);
                    break;
            }

            return Path.Combine(topDirPath, bottomDirPath);
        }
    }
}
