using SQLite;

namespace TELVAREN.BravaFen.Runner.Service
{
    /// <summary>
    /// One captured image, in the frames or the mask database.
    /// </summary>
    public class BlobMediaStorage
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public long Timestamp { get; set; }
        public string SessionId { get; set; }
        public byte[] ImageBlob { get; set; }
    }
}
