namespace TELVAREN.BravaFen.Runner.Api
{
    public class DeviceExistsResponse
    {
        public DeviceExistsData data { get; set; }
    }
}
