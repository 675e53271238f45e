namespace TELVAREN.BravaFen.Runner.Api
{
    public class DeviceExistsData
    {
        public bool deviceExist { get; set; }
        public string deviceId { get; set; }
        public string deviceName { get; set; }
    }
}
