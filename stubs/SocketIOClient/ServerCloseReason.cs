// Stand-in for the older SocketIOClient API this program was written against; no registry serves it.
namespace SocketIOClient
{
    public enum ServerCloseReason
    {
        ClosedByServer,
        ClosedByClient,
        Aborted
    }
}
