/*
 * Commands and status messages; CMD_NONE equals 4, sitting between other commands, not last.
 */
namespace TELVAREN.BravaFen.Runner
{
    public enum RCommand
    {
        CMD_USER_INFO = 0,
        CMD_START_ANALYSIS,
        CMD_STOP_ANALYSIS,
        CMD_CLASS_TRAINED,
        CMD_NONE,
        INIT_STATUS,
        SOCKET_READY,
        SENSING_STATUS
    }
}
