using TELVAREN.BravaFen.Runner.Utils;

namespace TELVAREN.BravaFen.Runner.Service
{
    /// <summary>
    /// One analysis result of a feature program, to be posted to the server.
    /// </summary>
    public class PostItem
    {
        public long Timestamp { get; set; }
        public MLFEAT_TYPE MlFeatType { get; set; }
        public object Result { get; set; }
    }
}
