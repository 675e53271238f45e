namespace TELVAREN.BravaFen.Runner.Types
{
    public class AnalysisResultPostResponse
    {
        public bool saved { get; set; }
    }
}
