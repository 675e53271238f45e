/*
 * Backs the registration form, which has an email, a device name and a policy checkbox. Each of
 * those setters calls EnableConfirmBtn, which clears any warning and enables the register button
 * only for a valid email, a non-empty name and an accepted policy. RegisterDeviceCommand checks
 * internet access and the email, raises RegisterDeviceConfirmEvent with a freshly read device id,
 * and saves the email to the cred.txt file that the device manager page reads.
 */
using TELVAREN.BravaFen.Runner.ApiModels;
using TELVAREN.BravaFen.Runner.Utils;
using log4net;
using System;
using System.Windows.Input;

namespace TELVAREN.BravaFen.Runner.Cyviren.ViewModel
{
    public class VibeDeviceRegisterViewModel : ViewModelBase
    {
        public event EventHandler<bool> WaitingEvent;

        protected static readonly ILog log = LogManager.GetLogger(typeof(VibeDeviceRegisterViewModel));

        /// <summary>
        /// Starts as true, so until the box is unchecked only the email and the name decide whether
        /// the button is enabled.
        /// </summary>
        bool _isPolicyAccepted = true;

        private string _emailAddress;
        private string _deviceName;
        private bool _isRegisterDeviceEnabled;
        private string _warningMsg;
        private DeviceRegisterDataModel _deviceRegisterDataModel;

        public event EventHandler<DeviceRegisterDataModel> RegisterDeviceConfirmEvent;

        public VibeDeviceRegisterViewModel()
        {

        }

        public DeviceRegisterDataModel deviceRegisterDataModel
        {
            get { return _deviceRegisterDataModel; }
            // Only non-empty fields of the new model overwrite the form, so a model with an empty
            // name keeps the name already typed. The value must not be null.
            set
            {
                _deviceRegisterDataModel = value;
                if (!string.IsNullOrEmpty(_deviceRegisterDataModel.EmailAddress))
                {
                    EmailAddress = _deviceRegisterDataModel.EmailAddress;
                }

                if (!string.IsNullOrEmpty(_deviceRegisterDataModel.DeviceName))
                {
                    DeviceName = _deviceRegisterDataModel.DeviceName;
                }
            }
        }


        public bool IsRegisterDeviceEnabled
        {
            get { return _isRegisterDeviceEnabled; }
            set
            {
                _isRegisterDeviceEnabled = value;
                OnPropertyChanged("IsRegisterDeviceEnabled");
            }
        }

        public bool IsPolicyAccepted
        {
            get { return _isPolicyAccepted; }
            set
            {
                _isPolicyAccepted = value;
                EnableConfirmBtn();
                OnPropertyChanged("IsPolicyAccepted");
            }
        }

        public string EmailAddress
        {
            get { return _emailAddress; }
            set
            {
                _emailAddress = value;
                EnableConfirmBtn();
                OnPropertyChanged("EmailAddress");
            }
        }

        public string DeviceName
        {
            get { return _deviceName; }
            set
            {
                _deviceName = value;
                EnableConfirmBtn();
                OnPropertyChanged("DeviceName");
            }
        }

        public string WarningMsg
        {
            get { return _warningMsg; }
            set
            {
                _warningMsg = value;
                OnPropertyChanged("WarningMsg");
            }
        }


        public ICommand RegisterDeviceCommand { get { return new RelayCommand(OnRegisterDevice); } }


        /// <summary>
        /// WaitingEvent with true is raised only after the internet check passes, and WaitingEvent
        /// with false is raised at the end on both paths.
        /// </summary>
        void OnRegisterDevice(object obj)
        {
            WarningMsg = string.Empty;
            
            if (!NetworkHelper.GetIsInternetAccessAvailable())
            {
                WarningMsg = "No Internet Available";
                return;
            }

            WaitingEvent?.Invoke(this, true);

            if (IsValidEmail(EmailAddress))
            {
                // The confirm event is raised before the file is written; in AnalyticsViewModel it
                // starts the registration request.
                RegisterDeviceConfirmEvent?.Invoke(this, new DeviceRegisterDataModel { EmailAddress = EmailAddress, DeviceName = DeviceName, DeviceId = UUIDHelper.GetUniqueId() });
                string filePath = Helper.GetUserDir() + "\\BravaFen";
                if (!System.IO.Directory.Exists(filePath))
                {
                    System.IO.Directory.CreateDirectory(filePath);
                }
                filePath = filePath + "\\cred.txt";
                // CreateText replaces any earlier file, so cred.txt holds only the latest email.
                using (System.IO.StreamWriter sw = System.IO.File.CreateText(filePath))
                {
                    sw.WriteLine(EmailAddress);
                }
            }
            else
            {
                WarningMsg = "Error: Please enter a valid email address!";
                WaitingEvent?.Invoke(this, false);
            }

            WaitingEvent?.Invoke(this, false);
        }

        void EnableConfirmBtn()
        {
            // Clearing the warning here means that editing any field removes an earlier warning.
            WarningMsg = string.Empty;

            IsRegisterDeviceEnabled = IsValidEmail(EmailAddress) && !string.IsNullOrEmpty(DeviceName) && IsPolicyAccepted;
        }

        bool IsValidEmail(string email)
        {
            try
            {
                var r = new System.Text.RegularExpressions.Regex(@"^[a-zA-Z0-9][-a-zA-Z0-9._]+@([-a-zA-Z0-9]+\.)+[a-zA-Z]{2,5}$",
                    System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.CultureInvariant);

                return r.IsMatch(email);
            }
            catch
            {
                return false;
            }
        }
    }
}
