using System.IO;

namespace TELVAREN.BravaFen.Runner.Service
{
    /// <summary>
    /// One pending write. The stream is read from its start, so its position when queued does not
    /// matter.
    /// </summary>
    public class DbSaveItem
    {
        public string sessionId;
        public Stream stream;
        public long timestamp;
        public DB_DATA_TYPE type;
    }
}
