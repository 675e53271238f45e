namespace TELVAREN.BravaFen.Runner.Service
{
    /// <summary>
    /// A server message on the socket, e.g. {"type":"DEVICE_REGISTRATION","data":{"registered":true}}.
    /// </summary>
    public class RegisterDataRespModel
    {
        public string Type { get; set; }
        public RegisterDataModel Data { get; set; }
    }
}
