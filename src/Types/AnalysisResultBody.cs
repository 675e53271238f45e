namespace TELVAREN.BravaFen.Runner.Types
{
    public class AnalysisResultBody
    {
        public string deviceId { get; set; }
        public string type { get; set; }
        public object value { get; set; }
        public long timestamp { get; set; }
    }
}
