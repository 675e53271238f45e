/*
 * Exposes a camera's display name and device path, both read-only.
 */
namespace TELVAREN.BravaFen.Runner.CameraControlLib
{
    public interface ICameraDescriptor
    {
        string Name { get; }
        string DevicePath { get; }
    }
}
