namespace TELVAREN.BravaFen.Runner.Types
{
    public class RegisterDeviceResponse
    {
        public string deviceId { get; set; }
    }
}
