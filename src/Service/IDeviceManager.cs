/*
 * Lifecycle contract for a device: initialise, start, stop, terminate, plus feature requests from
 * event args.
 */
using TELVAREN.BravaFen.Runner.Service.EventArguments;

namespace TELVAREN.BravaFen.Runner.Service
{
    public interface IDeviceManager
    {
        DeviceStatus Status { get; }

        void Initialise();
        void Start();
        void Stop();
        void Terminate();
        void HandleApp(MLFeatureEventArgs args);
    }
}
