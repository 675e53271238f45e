/*
 * Plain fields that carry a device registration outcome to event handlers.
 */
namespace TELVAREN.BravaFen.Runner.ViewModel
{
    public class RegDeviceData
    {
        public bool IsRegistered;
        public string DeviceName;
        public string DeviceId;
        public string DeviceToken;
    }
}
