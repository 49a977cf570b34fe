using System;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.SkylineMessageLibrary.ConfigurationMessages;

namespace NationalInstruments.Skyline.FileFetcherUtilities
{
    /// <summary>
    /// File Fetcher interface.
    /// </summary>
    public interface IFileFetcher : IDisposable
    {
        /// <summary>
        /// Notifies the File Fetcher service that a file was added outside of the FileFetcher system and should be tracked
        /// </summary>
        /// <param name="path">Path to locally added file</param>
        /// <param name="size">Size of locally added file</param>
        void AddedLocalFile(string path, long size);

        /// <summary>
        /// Notifies the File Fetcher service that a file was added outside of the FileFetcher system and should be tracked
        /// </summary>
        /// <param name="path">Path to locally added file</param>
        void AddedLocalFile(string path);

        /// <summary>
        /// Download a file, if necessary, from file identifier.
        /// </summary>
        /// <param name="fileId">An identifier of a file to download.</param>
        /// <param name="desiredExtension">Extension to use when opening the local file.</param>
        string DownloadOrGetFile(FileFetcherFileId fileId, string desiredExtension);

        /// <summary>
        /// Queries to see if a file exists in local file cache already
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="desiredExtension"></param>
        /// <returns></returns>
        string GetAlreadyDownloadedFile(FileFetcherFileId fileId, string desiredExtension);

        /// <summary>
        /// Get the local cached file path
        /// </summary>
        /// <param name="hash">The file hash</param>
        /// <param name="desiredExtension">The desired extension</param>
        /// <returns>Path of cached file</returns>
        string GetDownloadedLocalFileWithDesiredExtension(string hash, string desiredExtension);

        /// <summary>
        /// Encapsulate all path logic in the backing object
        /// </summary>
        /// <returns>Path of temp folder with in local cache. Overload it to create uniqueness</returns>
        string GetTempFolderInstanceInCachePath();

        /// <summary>
        /// Try writing the configuration into the layout manager service.
        /// </summary>
        /// <param name="sections">List of section key values.</param>
        /// <param name="configurationName">Name of the configuration</param>
        Error TrySetConfiguration(System.Collections.Generic.List<SectionKeyValues> sections, string configurationName);

        /// <summary>
        /// Notifies the File Fetcher service that a file in cache has been accessed and should have its timestamp updated
        /// </summary>
        /// <param name="path">Path to file</param>
        void CacheFileAccessed(string path);
    }
}
