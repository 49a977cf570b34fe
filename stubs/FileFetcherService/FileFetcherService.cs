// Stand-in for the file fetcher service, a separate server that is not in this repository: it
// answers the client's messages on an in-process MessageService, and "downloads" a file by
// copying it from a local folder that stands in for the remote file store.
using System;
using System.Collections.Concurrent;
using System.IO;
using NationalInstruments.Skyline.FileFetcher.FileFetcherMessages;
using NationalInstruments.Skyline.FileFetcherUtilities;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;

namespace NationalInstruments.Skyline.FileFetcher
{
    /// <summary>
    /// File fetcher service stand-in, laying out the cache with the same backing and shared code as the client.
    /// </summary>
    public class FileFetcherService : FileFetcherShared
    {
        private readonly string _storePath;

        /// <summary>
        /// Constructor for FileFetcherService; registers its handlers on the service.
        /// </summary>
        /// <param name="service">MessageService the client publishes on</param>
        /// <param name="traceLogger">The logging object used for tracepoints</param>
        /// <param name="backing">Interface to the backing object</param>
        /// <param name="timeoutMS">Timeout in milliseconds</param>
        /// <param name="storePath">Folder standing in for the file store: the file with id X is the file named X</param>
        public FileFetcherService(MessageService service, ITraceLogger traceLogger, IFileFetcherBacking backing, int timeoutMS, string storePath) : base(service, traceLogger, backing, timeoutMS)
        {
            _storePath = storePath;
            service.RegisterHandler<FileFetcherDownloadOrGetFileRequest>(DownloadOrGetFile);
            service.RegisterHandler<FileFetcherAddedLocalFileNoticeBroadcast>(notice =>
            {
                AddedLocalFiles[notice.Path] = new FileInfo(notice.Path).Length;
                return null;
            });
            service.RegisterHandler<FileFetcherCacheFileAccessedBroadcast>(notice =>
            {
                File.SetLastAccessTime(notice.Path, DateTime.Now);
                return null;
            });
        }

        /// <summary>
        /// Files added outside of the file fetcher, with their size on disk.
        /// </summary>
        public ConcurrentDictionary<string, long> AddedLocalFiles { get; } = new ConcurrentDictionary<string, long>();

        private Message DownloadOrGetFile(FileFetcherDownloadOrGetFileRequest request)
        {
            var path = GetDownloadedLocalFileWithDesiredExtension(request.FileId, request.DesiredExtension);
            if (File.Exists(path))
            {
                return new FileFetcherDownloadOrGetFileResponse(path);
            }
            if (!request.DownloadIfNecessary)
            {
                return new FileFetcherDownloadOrGetFileResponse(null);
            }
            if (string.IsNullOrEmpty(request.Header.ApiKey))
            {
                return ErrorReply(FileFetcherErrorCodes.FileServiceError, "no api key");
            }
            var storeFile = Path.Combine(_storePath, request.FileId);
            if (!File.Exists(storeFile))
            {
                return ErrorReply(FileFetcherErrorCodes.DownloadFailed, request.FileId);
            }

            var tempFolder = GetTempFolderInstanceInCachePath();
            Directory.CreateDirectory(tempFolder);
            var tempFile = Path.Combine(tempFolder, Path.GetFileName(path));
            File.Copy(storeFile, tempFile);
            var moved = MoveTempFileToDestinationOrVerifyDestination(path, tempFile);
            DeleteFolder(tempFolder);
            return moved ? new FileFetcherDownloadOrGetFileResponse(path) : ErrorReply(FileFetcherErrorCodes.DownloadFailed, request.FileId);
        }

        private static Message ErrorReply(ErrorCode code, string argument)
        {
            return new FileFetcherDownloadOrGetFileResponse(null) { Error = new Error(code, argument) };
        }
    }
}
