/*
 * Checks how the client turns the FileFetcher section into its cache layout. It covers absolute
 * and relative OutputPath values, the folder a cached id maps to under FileFetcher/LocalFileCache,
 * the effect of a negative sub-folder length, and the temp folders made inside the cache. The two
 * static helpers build the section and a configured client, and FileFetcherServiceTests reuses
 * them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.SkylineMessageLibrary.ConfigurationMessages;
using NationalInstruments.Skyline.SkylineUtilities;
using Xunit;

namespace NationalInstruments.Skyline.FileFetcherUtilities.Tests
{
    public class ConfigurationTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder, and Dispose
        /// deletes it.
        /// </summary>
        private readonly string _output = Path.Combine(Path.GetTempPath(), "fft-" + Guid.NewGuid());

        public void Dispose()
        {
            FileFetcherShared.DeleteFolder(_output);
        }

        /// <summary>
        /// Builds the single FileFetcher section; the sub-folder length key is added only when a
        /// value is given.
        /// </summary>
        internal static List<SectionKeyValues> Sections(string outputPath, string subFolderLength = null)
        {
            var keyValues = new Dictionary<string, string> { ["OutputPath"] = outputPath };
            if (subFolderLength != null)
            {
                keyValues["LocalFileCache.LocalFileCacheSubFolderLength"] = subFolderLength;
            }
            return new List<SectionKeyValues> { new SectionKeyValues("FileFetcher", keyValues) };
        }

        internal static FileFetcherClient Configure(MessageService service, string outputPath, string subFolderLength = null)
        {
            var client = new FileFetcherClient(service, new TraceLogger(), new FileSystemBackingFolder(), 5000);
            // A null result from TrySetConfiguration counts as success, so a configuration error
            // fails the calling test here.
            Assert.Null(client.TrySetConfiguration(Sections(outputPath, subFolderLength), "FileFetcher"));
            return client;
        }

        [Fact]
        public void AbsoluteOutputPathIsKeptAndTheCacheFolderCreated()
        {
            var client = Configure(new MessageService(), _output);

            var cache = Path.Combine(_output, "FileFetcher", "LocalFileCache");
            Assert.True(Directory.Exists(cache));
            // With no length set, "abcdef" maps to sub-folder "ef" (its last two characters) and
            // folder "abcd.csv" (the rest plus the extension), with the file always named "file"
            // plus the extension.
            Assert.Equal(Path.Combine(cache, "ef", "abcd.csv", "file.csv"), client.GetDownloadedLocalFileWithDesiredExtension("abcdef", ".csv"));
            // A two-character id "ab" is used whole, both as the sub-folder and as the folder
            // stem.
            Assert.Equal(Path.Combine(cache, "ab", "ab.csv", "file.csv"), client.GetDownloadedLocalFileWithDesiredExtension("ab", ".csv"));
        }

        [Fact]
        public void RelativeOutputPathLandsUnderApplicationData()
        {
            // The relative name is unique, so parallel runs do not collide under the shared
            // application data folder.
            var relative = "fft-" + Guid.NewGuid();
            try
            {
                var client = Configure(new MessageService(), relative);

                var cache = Path.Combine(SkylinePathConstants.ApplicationDataDirectory, relative, "FileFetcher", "LocalFileCache");
                Assert.True(Directory.Exists(cache));
                Assert.StartsWith(cache, client.GetDownloadedLocalFileWithDesiredExtension("abcdef", ".csv"));
            }
            finally
            {
                // This folder sits outside _output, so Dispose would not remove it; the finally
                // block does.
                FileFetcherShared.DeleteFolder(Path.Combine(SkylinePathConstants.ApplicationDataDirectory, relative));
            }
        }

        [Fact]
        public void NegativeSubFolderLengthCountsAsZero()
        {
            var client = Configure(new MessageService(), _output, "-3");

            var cache = Path.Combine(_output, "FileFetcher", "LocalFileCache");
            // A length of -3 gives sub-folder "0" and leaves the id unsplit, as "abcdef.csv".
            Assert.Equal(Path.Combine(cache, "0", "abcdef.csv", "file.csv"), client.GetDownloadedLocalFileWithDesiredExtension("abcdef", ".csv"));
        }

        [Fact]
        public void EachCallGivesANewTempFolderInTheCache()
        {
            var client = Configure(new MessageService(), _output);

            var first = client.GetTempFolderInstanceInCachePath();
            var second = client.GetTempFolderInstanceInCachePath();
            Assert.NotEqual(first, second);
            Assert.StartsWith(Path.Combine(_output, "FileFetcher", "LocalFileCache"), first);
            // Each call gives a distinct path ending in ".temp" under the cache.
            Assert.EndsWith(".temp", first);
        }
    }
}
