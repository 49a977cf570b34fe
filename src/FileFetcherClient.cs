using System;
using NationalInstruments.Skyline.FileFetcher.FileFetcherMessages;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.SkylineMessageLibrary.ConfigurationMessages;

namespace NationalInstruments.Skyline.FileFetcherUtilities
{
    /// <summary>
    /// Client for FileFetcher service.
    /// </summary>
    public class FileFetcherClient : FileFetcherShared, IFileFetcher
    {
        /// <summary>
        /// Kept here as well because the base class takes the service but does not store it.
        /// </summary>
        private readonly MessageService _service;
        private readonly ITraceLogger _traceLogger;

        /// <summary>
        /// Constructor for FileFetcherClient.
        /// </summary>
        /// <param name="service"></param> MessageService object used for communication between services.
        /// <param name="traceLogger"></param> The logging object used for tracepoints
        /// <param name="backing"></param> Interface to the backing object
        /// <param name="timeoutMS"></param> Timeout in milliseconds
        public FileFetcherClient(MessageService service, ITraceLogger traceLogger, IFileFetcherBacking backing, int timeoutMS) : base(service, traceLogger, backing, timeoutMS)
        {
            _service = service;
            _traceLogger = traceLogger;
        }

        /// <summary>
        /// Notifies the File Fetcher service that a file was added outside of the FileFetcher system and should be tracked
        /// </summary>
        /// <param name="path">Path to locally added file</param>
        public void AddedLocalFile(string path)
        {
            // Fire-and-forget broadcast: there is no reply, so a failure in the service is not
            // reported back to the caller.
            _service.PublishBroadcast(new FileFetcherAddedLocalFileNoticeBroadcast(path));
        }

        /// <summary>
        /// Notifies the File Fetcher service that a file was added outside of the FileFetcher system and should be tracked
        /// </summary>
        /// <param name="path">Path to locally added file</param>
        /// <param name="size">Size of locally added file</param>
        public void AddedLocalFile(string path, long size)
        {
            // size is unused and was only publically exposed accidentally. maintaining compatibility
            AddedLocalFile(path);
        }

        /// <summary>
        /// Download a file, if necessary, from file identifier.
        /// </summary>
        /// <param name="fileId">An identifier of a file to download.</param>
        /// <param name="desiredExtension">Extension to use when opening the local file.</param>
        public string DownloadOrGetFile(FileFetcherFileId fileId, string desiredExtension)
        {
            var downloadIfNecessary = true;
            return GetFileUsingService(fileId, desiredExtension, downloadIfNecessary);
        }
        /// <summary>
        /// Shared by download and lookup; the flag alone decides whether the service may fetch a
        /// file missing from the cache.
        /// </summary>
        private string GetFileUsingService(FileFetcherFileId fileId, string desiredExtension, bool downloadIfNecessary)
        {
            var request = new FileFetcherDownloadOrGetFileRequest(fileId.FileId, desiredExtension, downloadIfNecessary);
            // The key travels in the message header, not the request body, so it must be set
            // before publishing.
            request.Header.ApiKey = fileId.ApiKey;
            var result = _service.PublishSynchronousMessage(request, TimeoutMS);
            // A null reply, for example when no response arrives within TimeoutMS, becomes
            // FileServiceFailed, so callers always get a SkylineException and never a null path.
            if (result == null)
            {
                throw new SkylineException(new Error(FileFetcherErrorCodes.FileServiceFailed));
            }
            if (result.HasError)
            {
                throw new SkylineException(result.Error);
            }
            return result.ToFileFetcherDownloadOrGetFileResponse().Path;
        }

        /// <summary>
        /// Queries to see if a file exists in local file cache already
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="desiredExtension"></param>
        /// <returns></returns>
        public string GetAlreadyDownloadedFile(FileFetcherFileId fileId, string desiredExtension)
        {
            var downloadIfNecessary = false;
            return GetFileUsingService(fileId, desiredExtension, downloadIfNecessary);
        }

        /// <summary>
        /// Notifies the File Fetcher service that a file in cache has been accessed and should have its timestamp updated
        /// </summary>
        /// <param name="path">Path to file</param>
        public void CacheFileAccessed(string path)
        {
            // Broadcast only; the timestamp update happens in the service, asynchronously.
            _service.PublishBroadcast(new FileFetcherCacheFileAccessedBroadcast(path));
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose method.
        /// </summary>
        /// <param name="disposing"></param> If true, the destructor has been called explicitly. If false, the destructor is called by the garbage collector.
        protected virtual void Dispose(bool disposing)
        {
            // Do nothing
        }
    }
}
