namespace TELVAREN.BravaFen.Runner.Cyviren.ViewModel
{
    /// <summary>
    /// Result of a registration or existence check, passed to listeners of RegisteredDeviceEvent.
    /// </summary>
    public class RegDeviceData
    {
        public string DeviceId;
        public string DeviceName;
        public string DeviceToken;
        public bool IsRegistered;
    }
}
