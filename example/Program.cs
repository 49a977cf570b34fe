/*
 * Command-line example that copies files by id from a local store folder into a configured cache
 * and prints each cached path. One MessageService is shared by a FileFetcherService, which
 * registers its handlers in its constructor, and a FileFetcherClient that publishes on the same
 * bus. Both get the same FileFetcher section, so they agree on where an id lands. For each id the
 * program reports whether the file is already cached, then gets or downloads it and marks it
 * accessed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Skyline.FileFetcher;
using NationalInstruments.Skyline.FileFetcherUtilities;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.SkylineMessageLibrary.ConfigurationMessages;

namespace NationalInstruments.Skyline.FileFetcherExample
{
    /// <summary>
    /// Fetches files by id through a FileFetcherClient and the file fetcher service stand-in.
    /// </summary>
    public static class Program
    {
        private const int TimeoutMS = 10000;

        /// <summary>
        /// Usage: STORE OUTPUT APIKEY EXTENSION ID...
        /// </summary>
        public static int Main(string[] args)
        {
            // At least one id must follow the four fixed arguments. With fewer, it prints usage
            // and exits with 2; otherwise it returns 0 even when some ids failed.
            if (args.Length < 5)
            {
                Console.Error.WriteLine("usage: STORE OUTPUT APIKEY EXTENSION ID...");
                return 2;
            }
            var sections = new List<SectionKeyValues> { new SectionKeyValues("FileFetcher", new Dictionary<string, string> { ["OutputPath"] = args[1] }) };
            var messageService = new MessageService();
            var traceLogger = new TraceLogger();
            var service = new FileFetcherService(messageService, traceLogger, new FileSystemBackingFolder(), TimeoutMS, args[0]);
            service.TrySetConfiguration(sections, "FileFetcher");
            using (var client = new FileFetcherClient(messageService, traceLogger, new FileSystemBackingFolder(), TimeoutMS))
            {
                client.TrySetConfiguration(sections, "FileFetcher");
                foreach (var id in args.Skip(4))
                {
                    var fileId = FileFetcherFileId.Create(id, args[2]);
                    try
                    {
                        // Ids start at index 4. An uncached file gives null here, which prints as
                        // "no".
                        Console.WriteLine($"{id}: already downloaded: {client.GetAlreadyDownloadedFile(fileId, args[3]) ?? "no"}");
                        var path = client.DownloadOrGetFile(fileId, args[3]);
                        client.CacheFileAccessed(path);
                        Console.WriteLine($"{id}: {path}");
                    }
                    catch (SkylineException e)
                    {
                        // A failing id only prints its error, and the loop moves on to the next
                        // id.
                        Console.WriteLine($"{id}: {e.Message}");
                    }
                }
            }
            return 0;
        }
    }
}
