/*
 * Device lifecycle states; a default value reads as Uninitialised.
 */
namespace TELVAREN.BravaFen.Runner.Service
{
    public enum DeviceStatus
    {
        Uninitialised,
        Initialised,
        Starting,
        Running,
        Error
    }
}
