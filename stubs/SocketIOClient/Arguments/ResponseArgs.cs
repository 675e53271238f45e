// Stand-in for the older SocketIOClient API this program was written against; no registry serves it.
namespace SocketIOClient.Arguments
{
    /// <summary>
    /// Text is the raw JSON of an event's first argument, or an error message.
    /// </summary>
    public class ResponseArgs
    {
        public string Text { get; set; }
    }
}
