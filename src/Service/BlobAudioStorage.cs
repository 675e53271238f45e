using SQLite;

namespace TELVAREN.BravaFen.Runner.Service
{
    /// <summary>
    /// One recorded audio clip.
    /// </summary>
    public class BlobAudioStorage
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public long Timestamp { get; set; }
        public string SessionId { get; set; }
        public byte[] AudioBlob { get; set; }
        public int SamplingRate { get; set; }
    }
}
