using TELVAREN.BravaFen.Runner.Service.Components;
using TELVAREN.BravaFen.Runner.Utils;

namespace TELVAREN.BravaFen.Runner.Service
{
    /// <summary>
    /// One capture request of a feature program; FrameCapResult tells how the capture went.
    /// </summary>
    public class CamFrameItem
    {
        public long Timestamp { get; set; }
        public string SessionId { get; set; }
        public MLFEAT_TYPE MlFeatType { get; set; }
        public eFrameCapResult FrameCapResult { get; set; }
    }
}
