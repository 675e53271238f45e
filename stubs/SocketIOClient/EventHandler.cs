// Stand-in for the older SocketIOClient API this program was written against; no registry serves it.
using SocketIOClient.Arguments;

namespace SocketIOClient
{
    public delegate void EventHandler(ResponseArgs args);
}
