using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.SkylineMessageLibrary.ConfigurationMessages;
using NationalInstruments.Skyline.SkylineUtilities;

namespace NationalInstruments.Skyline.FileFetcherUtilities
{
    /// <summary>
    /// Base/shared implementation of FileFetcher.
    /// </summary>
    public abstract class FileFetcherShared
    {
        private TracePoint _tracePoint;
        protected ITraceLogger TraceLogger { get; private set; }
        protected int TimeoutMS { get; private set; }
        private IFileFetcherBacking _backing;

        /// <summary>
        /// Constructor for base.
        /// </summary>
        /// <param name="service"></param>
        /// <param name="traceLogger"></param> The logging object used for tracepoints
        #pragma warning disable 1573
        /// <param name="backing"></param> Interface to the backing object
        /// <param name="timeoutMS"></param> Timeout in milliseconds
        protected FileFetcherShared(MessageService service, ITraceLogger traceLogger, IFileFetcherBacking backing, int timeoutMS)
        {
            TimeoutMS = timeoutMS;
            TraceLogger = traceLogger;
            _backing = backing;
            // TraceLogger must not be null here, because the trace point is made at construction.
            _tracePoint = TraceLogger.MakeTracePoint("FileFetcherDebugging");
        }
        #pragma warning restore 1573

        /// <summary>
        /// Try writing the configuration into the layout manager service.
        /// </summary>
        /// <param name="sections"></param> List of section key values.
        /// <param name="configurationName"></param> Name of the configuration
        public virtual Error TrySetConfiguration(List<SectionKeyValues> sections, string configurationName)
        {
            // Only the "FileFetcher" section is passed on; configurationName is not used.
            var fileFetcher = ConfigurationManagerService.GetSection(sections, "FileFetcher");
            return _backing.TrySetConfiguration(fileFetcher);
        }

        /// <summary>
        /// Get the local cached file path
        /// </summary>
        /// <param name="hash">The file hash</param>
        /// <param name="desiredExtension">The desired extension</param>
        /// <returns>Path of cached file</returns>
        public string GetDownloadedLocalFileWithDesiredExtension(string hash, string desiredExtension)
        {
            return _backing.GetPathInCache(hash, desiredExtension);
        }

        /// <summary>
        /// Encapsulate all path logic in the backing object
        /// </summary>
        /// <returns>Path of temp folder with in local cache. Overload it to create uniqueness</returns>
        public string GetTempFolderInstanceInCachePath()
        {
            return _backing.GetTempFolderInstanceInCachePath();
        }

        /// <summary>
        /// Deleting files
        /// </summary>
        /// <param name="filePath">File to delete</param>
        /// <returns>true on success</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "I want protection against exceptions")]
        public static bool DeleteFile(string filePath)
        {
            try
            {
                // File.Delete does not throw when the file is missing, so true also covers
                // "nothing to delete".
                File.Delete(filePath);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Deleting directories
        /// </summary>
        /// <param name="folderPath">File to delete</param>
        /// <returns>True if able to delete folder</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "I want protection against exceptions")]
        public static bool DeleteFolder(string folderPath)
        {
            try
            {
                // Recursive; any failure, including a missing folder, gives false instead of an
                // exception.
                Directory.Delete(folderPath, true);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Attempts to move file from temp location to destination path used for detecting multiple writers to the same file. This is a hack for now. 
        /// </summary>
        /// <param name="destFile">Destination to move temp file</param>
        /// <param name="srcFile">File in temp location</param>
        /// <returns>False if unable to move temp file because of IO exception (destination already has a similar file written).</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "I want protection against exceptions")]
        public static bool MoveTempFileToDestinationOrVerifyDestination(string destFile, string srcFile)
        {
            // Preconditions:
            // - XXX.tempxx/file.csv exists

            // Overwriting will throw IOException if the destination file exists. 
            // Ensure that there is a destination folder
            var done = true;

            try
            {
                // The parent folder must exist before File.Move, otherwise the move fails with an
                // IOException and is mistaken for a race with another writer.
                Directory.CreateDirectory(Path.GetDirectoryName(destFile));
                File.Move(srcFile, destFile); // will fail if file exists in the destination
            }
            catch (IOException) // assume that the file was downloaded by another task
            {
                // Conditions
                // - someone followed you and did the exact same thing.
                done = false;
                try
                {
                    var destFi = new FileInfo(destFile);
                    var srcFi = new FileInfo(srcFile);

                    // Equal length counts as "same file written by someone else", so the temp copy
                    // is removed and the call succeeds; a different length leaves both files in
                    // place and returns false.
                    if (destFi.Length == srcFi.Length) // OK to empty the temp file
                    {
                        done = true;
                        DeleteFile(srcFile);
                    }
                    else
                    {
                        // Pathological error. Don't delete anything so that we don't lose our cache state
                        // Your cache is in bad shape. Consider deleting the local file cache and start over
                    }
                }
                catch
                {
                }
            } // end exception handler
            return done;
        }
    }
}
