namespace TELVAREN.BravaFen.Runner.Cyviren.ViewModel
{
    /// <summary>
    /// Form data passed from the register page to the mail page, and back again when the email is
    /// changed.
    /// </summary>
    public class DeviceRegisterDataModel
    {
        public string EmailAddress;
        public string DeviceName;
        public string DeviceId;
    }
}
