/*
 * Runs a FileFetcherService and a client on one in-process bus against a store folder holding
 * "a.txt". Client requests therefore reach the service's handlers, and the tests see the results
 * on disk. They cover a download and its repeat, the error codes for an unknown id, a missing api
 * key and an absent service, and the broadcasts for added and accessed files. They also cover the
 * shared move helper's behaviour when the destination is missing or already written.
 */
using System;
using System.IO;
using NationalInstruments.Skyline.FileFetcher;
using NationalInstruments.Skyline.MessageBus;
using Xunit;

namespace NationalInstruments.Skyline.FileFetcherUtilities.Tests
{
    public class FileFetcherServiceTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "fft-" + Guid.NewGuid());
        private readonly string _output;
        private readonly FileFetcherService _service;
        private readonly FileFetcherClient _client;

        public FileFetcherServiceTests()
        {
            var store = Path.Combine(_root, "store");
            Directory.CreateDirectory(store);
            File.WriteAllText(Path.Combine(store, "a.txt"), "hello");
            _output = Path.Combine(_root, "output");
            var bus = new MessageService();
            _service = new FileFetcherService(bus, new TraceLogger(), new FileSystemBackingFolder(), 5000, store);
            // The service is configured with the same section as the client, so it computes and
            // writes the same cache path that the client expects.
            _service.TrySetConfiguration(ConfigurationTests.Sections(_output), "FileFetcher");
            _client = ConfigurationTests.Configure(bus, _output);
        }

        public void Dispose()
        {
            FileFetcherShared.DeleteFolder(_root);
        }

        [Fact]
        public void DownloadLandsInTheCachePathWithTheStoresContent()
        {
            // "a.txt" is missing from the cache, so the service copies it from the store through a
            // temp folder in the cache and moves it into place.
            var path = _client.DownloadOrGetFile(FileFetcherFileId.Create("a.txt", "key"), ".txt");

            Assert.Equal(_client.GetDownloadedLocalFileWithDesiredExtension("a.txt", ".txt"), path);
            Assert.Equal("hello", File.ReadAllText(path));
            // The second request finds the file already at its cache path and returns that path
            // without copying again.
            Assert.Equal(path, _client.DownloadOrGetFile(FileFetcherFileId.Create("a.txt", "key"), ".txt"));
        }

        [Fact]
        public void AlreadyDownloadedFileIsNullBeforeTheDownloadAndThePathAfter()
        {
            var fileId = FileFetcherFileId.Create("a.txt", "key");
            // Nothing is cached yet, so this expects null rather than a download.
            Assert.Null(_client.GetAlreadyDownloadedFile(fileId, ".txt"));

            var path = _client.DownloadOrGetFile(fileId, ".txt");
            Assert.Equal(path, _client.GetAlreadyDownloadedFile(fileId, ".txt"));
        }

        [Fact]
        public void UnknownIdAndMissingApiKeyThrowTheirErrorCodes()
        {
            // "nope" passes the api key check but is absent from the store, so the service replies
            // DownloadFailed with the id as its argument. The client is expected to throw that as
            // a SkylineException whose message contains the id.
            var unknown = Assert.Throws<SkylineException>(() => _client.DownloadOrGetFile(FileFetcherFileId.Create("nope", "key"), ".txt"));
            Assert.Same(FileFetcherErrorCodes.DownloadFailed, unknown.Error.Code);
            Assert.Contains("nope", unknown.Message);

            // A null api key fails the service's empty-key check before the store is looked at, so
            // the existing "a.txt" still gives FileServiceError.
            var noKey = Assert.Throws<SkylineException>(() => _client.DownloadOrGetFile(FileFetcherFileId.Create("a.txt", null), ".txt"));
            Assert.Same(FileFetcherErrorCodes.FileServiceError, noKey.Error.Code);
        }

        [Fact]
        public void NoServiceOnTheBusIsFileServiceFailed()
        {
            // A fresh bus has no handlers, so PublishSynchronousMessage returns null; the client
            // is expected to report that as FileServiceFailed.
            var client = ConfigurationTests.Configure(new MessageService(), _output);

            var e = Assert.Throws<SkylineException>(() => client.DownloadOrGetFile(FileFetcherFileId.Create("a.txt", "key"), ".txt"));
            Assert.Same(FileFetcherErrorCodes.FileServiceFailed, e.Error.Code);
        }

        [Fact]
        public void AddedLocalFileReachesTheServiceWithItsSize()
        {
            var path = Path.Combine(_root, "local.bin");
            // The file holds seven zero bytes.
            File.WriteAllBytes(path, new byte[7]);

            _client.AddedLocalFile(path, 0);

            // The service's handler reads the size from disk with FileInfo, so it records 7
            // whatever number the client passed.
            Assert.Equal(7, _service.AddedLocalFiles[path]);
        }

        [Fact]
        public void CacheFileAccessedMovesTheAccessTime()
        {
            var path = _client.DownloadOrGetFile(FileFetcherFileId.Create("a.txt", "key"), ".txt");
            // An old access time makes the handler's update to now detectable.
            File.SetLastAccessTime(path, new DateTime(2000, 1, 1));

            _client.CacheFileAccessed(path);

            // One minute of slack allows for clock and file system resolution.
            Assert.True(File.GetLastAccessTime(path) > DateTime.Now.AddMinutes(-1));
        }

        [Fact]
        public void MoveCreatesTheDestinationFolder()
        {
            var source = Path.Combine(_root, "temp.txt");
            File.WriteAllText(source, "x");
            // Neither folder above the destination exists yet.
            var destination = Path.Combine(_root, "new", "folder", "file.txt");

            Assert.True(FileFetcherShared.MoveTempFileToDestinationOrVerifyDestination(destination, source));
            Assert.True(File.Exists(destination));
            Assert.False(File.Exists(source));
        }

        [Theory]
        [InlineData("same", true)]
        [InlineData("longer", false)]
        public void MoveOntoAWrittenDestinationChecksItsLength(string sourceText, bool same)
        {
            var source = Path.Combine(_root, "temp.txt");
            var destination = Path.Combine(_root, "file.txt");
            File.WriteAllText(source, sourceText);
            File.WriteAllText(destination, "abcd");

            // The destination already holds "abcd", which is 4 characters. "same" (4) gives true
            // and the source is removed. "longer" (6) gives false and the source stays. In both
            // cases the destination is not overwritten.
            Assert.Equal(same, FileFetcherShared.MoveTempFileToDestinationOrVerifyDestination(destination, source));
            Assert.Equal(!same, File.Exists(source));
            Assert.Equal("abcd", File.ReadAllText(destination));
        }
    }
}
