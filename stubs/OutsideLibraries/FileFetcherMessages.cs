// Stand-in for the file fetcher service's message library, which no registry serves: the
// messages that the client and the service exchange on the bus.
using NationalInstruments.Skyline.MessageBus;

namespace NationalInstruments.Skyline.FileFetcher.FileFetcherMessages
{
    /// <summary>
    /// Notice that a file was added to the cache outside of the file fetcher.
    /// </summary>
    public class FileFetcherAddedLocalFileNoticeBroadcast : Message
    {
        /// <summary>
        /// Constructor for FileFetcherAddedLocalFileNoticeBroadcast.
        /// </summary>
        /// <param name="path">Path to the added file</param>
        public FileFetcherAddedLocalFileNoticeBroadcast(string path)
        {
            Path = path;
        }

        /// <summary>
        /// Path to the added file.
        /// </summary>
        public string Path { get; }
    }

    /// <summary>
    /// Notice that a file in the cache was accessed.
    /// </summary>
    public class FileFetcherCacheFileAccessedBroadcast : Message
    {
        /// <summary>
        /// Constructor for FileFetcherCacheFileAccessedBroadcast.
        /// </summary>
        /// <param name="path">Path to the accessed file</param>
        public FileFetcherCacheFileAccessedBroadcast(string path)
        {
            Path = path;
        }

        /// <summary>
        /// Path to the accessed file.
        /// </summary>
        public string Path { get; }
    }

    /// <summary>
    /// Request for the cache path of a file, downloading it if asked to.
    /// </summary>
    public class FileFetcherDownloadOrGetFileRequest : Message
    {
        /// <summary>
        /// Constructor for FileFetcherDownloadOrGetFileRequest.
        /// </summary>
        /// <param name="fileId">Identifier of the file</param>
        /// <param name="desiredExtension">Extension of the local file</param>
        /// <param name="downloadIfNecessary">Whether a file missing from the cache is downloaded</param>
        public FileFetcherDownloadOrGetFileRequest(string fileId, string desiredExtension, bool downloadIfNecessary)
        {
            FileId = fileId;
            DesiredExtension = desiredExtension;
            DownloadIfNecessary = downloadIfNecessary;
        }

        /// <summary>
        /// Identifier of the file.
        /// </summary>
        public string FileId { get; }

        /// <summary>
        /// Extension of the local file.
        /// </summary>
        public string DesiredExtension { get; }

        /// <summary>
        /// Whether a file missing from the cache is downloaded.
        /// </summary>
        public bool DownloadIfNecessary { get; }
    }

    /// <summary>
    /// Reply to a FileFetcherDownloadOrGetFileRequest.
    /// </summary>
    public class FileFetcherDownloadOrGetFileResponse : Message
    {
        /// <summary>
        /// Constructor for FileFetcherDownloadOrGetFileResponse.
        /// </summary>
        /// <param name="path">Cache path of the file, or null</param>
        public FileFetcherDownloadOrGetFileResponse(string path)
        {
            Path = path;
        }

        /// <summary>
        /// Cache path of the file, or null when it is not in the cache.
        /// </summary>
        public string Path { get; }
    }

    /// <summary>
    /// Conversions of replies.
    /// </summary>
    public static class FileFetcherMessageExtensions
    {
        /// <summary>
        /// Reads a reply as a FileFetcherDownloadOrGetFileResponse.
        /// </summary>
        /// <param name="message">The reply</param>
        public static FileFetcherDownloadOrGetFileResponse ToFileFetcherDownloadOrGetFileResponse(this Message message)
        {
            return (FileFetcherDownloadOrGetFileResponse)message;
        }
    }
}
