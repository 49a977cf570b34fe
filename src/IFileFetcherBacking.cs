using System.Collections.Generic;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.SkylineMessageLibrary.ConfigurationMessages;

namespace NationalInstruments.Skyline.FileFetcherUtilities
{
    /// <summary>
    /// Interface to the backing object for the FileFetcher service
    /// </summary>
    public interface IFileFetcherBacking
    {
        /// <summary>
        /// Get or set the cache path
        /// </summary>
        string CachePath { get; set; }

        /// <summary>
        /// Return the path in cache to the passed file name and extension
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="extension"></param>
        /// <returns></returns>
        string GetPathInCache(string fileName, string extension);

        /// <summary>
        /// Encapsulate all path logic in the backing object
        /// </summary>
        /// <returns></returns>
        string GetTempFolderInstanceInCachePath();

        /// <summary>
        /// Returns a string that represents the hidden prefix during splitting for display
        /// 
        ///     file -> le/fi
        /// 
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        string SplitPath(string fileName);

        /// <summary>
        /// Try the configuration values
        /// </summary>
        /// <param name="section"></param>
        /// <returns></returns>
        Error TrySetConfiguration(Dictionary<string, string> section);
    }
}
