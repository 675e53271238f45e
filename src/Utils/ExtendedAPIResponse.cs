namespace TELVAREN.BravaFen.Runner.Utils
{
    /// <summary>
    /// Outcome of one server call; Content is the parsed body of a successful one.
    /// </summary>
    public class ExtendedAPIResponse
    {
        public bool IsSuccessStatusCode { get; set; }
        public object Content { get; set; }
    }
}
