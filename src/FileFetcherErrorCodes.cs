/*
 * Registers the FileFetcher error codes once, when the class is first used. Each code pairs a name
 * and a message with an HTTP 500 status and its own negative number.
 */
using System.Net;
using NationalInstruments.Skyline.MessageBus;

namespace NationalInstruments.Skyline.FileFetcherUtilities
{
    /// <summary>
    /// Collection of file fetcher error codes and messages
    /// </summary>
    public static class FileFetcherErrorCodes
    {
        /// <summary>
        /// The client throws this when its synchronous request gets no result back at all.
        /// </summary>
        public static readonly ErrorCode FileServiceFailed = ErrorCode.Register("FileFetcher", "FileServiceFailed", "File service failed.", HttpStatusCode.InternalServerError, -254400);

        /// <summary>
        /// This message and the next two hold one '{0}' placeholder for a single argument.
        /// </summary>
        public static readonly ErrorCode FileServiceError = ErrorCode.Register("FileFetcher", "FileServiceError", "File service responded with error: '{0}'.", HttpStatusCode.InternalServerError, -254401);

        public static readonly ErrorCode DownloadTimedOut = ErrorCode.Register("FileFetcher", "DownloadTimedOut", "Download of file timed out: '{0}'.", HttpStatusCode.InternalServerError, -254402);

        public static readonly ErrorCode DownloadFailed = ErrorCode.Register("FileFetcher", "DownloadFailed", "Download of file failed: '{0}'.", HttpStatusCode.InternalServerError, -254403);

        public static readonly ErrorCode InvalidConfiguration = ErrorCode.Register("FileFetcher", "InvalidConfiguration", "Please check FileFetcher.json in the Config directory.", HttpStatusCode.InternalServerError, -254404);
    }
}
