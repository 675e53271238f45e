using System;
using System.IO;
using System.Linq;
using System.Threading;
using SQLite;
using TELVAREN.BravaFen.Runner.Service;
using Xunit;

namespace BravaFen.Tests
{
    public class BlobsDBHandlerTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets an empty directory and fresh
        /// databases.
        /// </summary>
        private readonly string _location = Path.Combine(Path.GetTempPath(), "bravafen-db-" + Guid.NewGuid().ToString("N"));
        private readonly BlobsDBHandler _handler;

        public BlobsDBHandlerTests()
        {
            Directory.CreateDirectory(_location);
            _handler = new BlobsDBHandler(_location, "frames.db", "audio.db", "mask.db");
        }

        private int CountRows<T>(string dbName) where T : new()
        {
            // The backslash join assumes Windows paths.
            using (var db = new SQLiteConnection(string.Format("{0}\\{1}", _location, dbName)))
            {
                return db.Table<T>().Count();
            }
        }

        [Fact]
        public void StoresEachKindInItsOwnDatabase()
        {
            Assert.True(_handler.SaveMediaStream("s1", new MemoryStream(new byte[] { 1, 2 }), 1, DB_DATA_TYPE.TYPE_IMAGE).success);
            Assert.True(_handler.SaveMediaStream("s1", new MemoryStream(new byte[] { 3 }), 2, DB_DATA_TYPE.TYPE_AUDIO).success);
            Assert.True(_handler.SaveMediaStream("s1", new MemoryStream(new byte[] { 4 }), 3, DB_DATA_TYPE.TYPE_MASK_IMAGE).success);

            using (var db = new SQLiteConnection(string.Format("{0}\\{1}", _location, "frames.db")))
            {
                BlobMediaStorage frame = db.Table<BlobMediaStorage>().Single();
                Assert.Equal(new byte[] { 1, 2 }, frame.ImageBlob);
                Assert.Equal("s1", frame.SessionId);
            }
            using (var db = new SQLiteConnection(string.Format("{0}\\{1}", _location, "audio.db")))
            {
                BlobAudioStorage clip = db.Table<BlobAudioStorage>().Single();
                Assert.Equal(new byte[] { 3 }, clip.AudioBlob);
                Assert.Equal(2, clip.Timestamp);
            }
            // Mask images use the same row type as frames but live in their own database file.
            Assert.Equal(1, CountRows<BlobMediaStorage>("mask.db"));
        }

        [Fact]
        public void EmptyStreamIsAFailureAndStoresNothing()
        {
            // An empty stream is refused even though it is not null, and it still gets the "stream
            // null!" message.
            SaveMediaResponse response = _handler.SaveMediaStream("s1", new MemoryStream(), 1, DB_DATA_TYPE.TYPE_IMAGE);

            Assert.False(response.success);
            Assert.Equal("stream null!", response.errorMsg);
            Assert.Equal(0, CountRows<BlobMediaStorage>("frames.db"));
        }

        [Fact]
        public void QueuedSaveIsAnsweredThroughFetchResponse()
        {
            // Responses are keyed by timestamp; one that was never queued reports "Result not
            // created".
            Assert.Equal("Result not created", _handler.FetchResponse(42).errorMsg);

            _handler.Enqueue(new DbSaveItem() { sessionId = "s2", stream = new MemoryStream(new byte[] { 9 }), timestamp = 42, type = DB_DATA_TYPE.TYPE_AUDIO });
            // The save can finish after ProcessQueue returns, so poll the response for up to 10
            // seconds.
            _handler.ProcessQueue();

            DateTime deadline = DateTime.Now.AddSeconds(10);
            while (!_handler.FetchResponse(42).success && DateTime.Now < deadline)
            {
                Thread.Sleep(50);
            }
            Assert.True(_handler.FetchResponse(42).success);
            Assert.Equal(1, CountRows<BlobAudioStorage>("audio.db"));
        }
    }
}
