namespace TELVAREN.BravaFen.Runner.ViewModel
{
    public class DeviceRegisterDataModel
    {
        public string EmailAddress;
        public string DeviceName;
        public string DeviceId;
    }
}
