namespace TELVAREN.BravaFen.Runner.Types
{
    public class RegisterDeviceRequestBody
    {
        public string email { get; set; }
        public string deviceId { get; set; }
        public string deviceName { get; set; }
    }
}
