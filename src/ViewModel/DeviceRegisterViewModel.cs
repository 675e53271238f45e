/*
 * Holds the registration form state: email, device name and policy acceptance. Each change clears
 * the warning and recomputes whether the register button is enabled. The register command checks
 * internet access and validates the email, then raises RegisterDeviceConfirmEvent with a new data
 * model whose DeviceId comes from UUIDHelper. WaitingEvent brackets that work for the view.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Drawing.Imaging;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using log4net;
using TELVAREN.BravaFen.Runner.Api;
using TELVAREN.BravaFen.Runner.Utils;
using RestSharp;

namespace TELVAREN.BravaFen.Runner.ViewModel
{
    public class DeviceRegisterViewModel : ViewModelBase
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(DeviceRegisterViewModel));

        private string _emailAddress;
        private string _deviceName;
        /// <summary>
        /// Starts accepted, so the button depends only on the email and name until the user unticks
        /// the policy.
        /// </summary>
        private bool _isPolicyAccepted = true;

        private bool _isRegisterDeviceEnabled;
        private string _warningMsg;



        private DeviceRegisterDataModel _deviceRegisterDataModel = null;
        public DeviceRegisterDataModel deviceRegisterDataModel
        {
            get { return _deviceRegisterDataModel; }
            // Assigning null throws on the first check. Fields that are empty keep their current
            // values, and filled ones go through the properties, so each one triggers
            // EnableConfirmBtn.
            set
            {
                _deviceRegisterDataModel = value;
                if (!string.IsNullOrEmpty(_deviceRegisterDataModel.EmailAddress))
                {
                    this.EmailAddress = _deviceRegisterDataModel.EmailAddress;
                }
                if (!string.IsNullOrEmpty(_deviceRegisterDataModel.DeviceName))
                {
                    this.DeviceName = _deviceRegisterDataModel.DeviceName;
                }
            }
        }

        public DeviceRegisterViewModel()
        {
        }

        public bool IsRegisterDeviceEnabled
        {
            get { return this._isRegisterDeviceEnabled; }
            set
            {
                this._isRegisterDeviceEnabled = value;
                this.OnPropertyChanged("IsRegisterDeviceEnabled");
            }
        }



        public bool IsPolicyAccepted
        {
            get { return this._isPolicyAccepted; }
            set
            {
                this._isPolicyAccepted = value;
                this.EnableConfirmBtn();
                this.OnPropertyChanged("IsPolicyAccepted");
            }
        }

        public string EmailAddress
        {
            get { return _emailAddress; }
            set
            {
                _emailAddress = value;
                this.EnableConfirmBtn();
                this.OnPropertyChanged("EmailAddress");
            }
        }

        public string DeviceName
        {
            get { return _deviceName; }
            set
            {
                _deviceName = value;
                this.EnableConfirmBtn();
                this.OnPropertyChanged("DeviceName");
            }
        }

        public string WarningMsg
        {
            get { return _warningMsg; }
            set
            {
                _warningMsg = value;
                this.OnPropertyChanged("WarningMsg");
            }
        }

        public ICommand RegisterDeviceCommand
        {
            get
            {
                return new RelayCommand(OnRegisterDevice);
            }
        }

        public event EventHandler<bool> WaitingEvent = null;
        public event EventHandler<DeviceRegisterDataModel> RegisterDeviceConfirmEvent;

        /// <summary>
        /// With no internet, it sets the warning and returns before WaitingEvent is raised at all.
        /// Otherwise WaitingEvent(true) comes first and WaitingEvent(false) is raised after any
        /// confirm handler returns.
        /// </summary>
        void OnRegisterDevice(object obj)
        {
            this.WarningMsg = string.Empty;

            if (!NetworkHelper.GetIsInternetAccessAvailable())
            {
                this.WarningMsg = "No Internet Available";
                return;
            }

            this.WaitingEvent?.Invoke(this, true);
            if (IsValidEmail(this.EmailAddress))
            {
                RegisterDeviceConfirmEvent?.Invoke(this, new DeviceRegisterDataModel { EmailAddress = this.EmailAddress, DeviceName = DeviceName, DeviceId = UUIDHelper.GetUniqueId() });
            }
            else
            {
                this.WarningMsg = "Error: Please enter a valid email address!";
                this.WaitingEvent?.Invoke(this, false);
            }
            this.WaitingEvent?.Invoke(this, false);
        }



        void EnableConfirmBtn()
        {
            // Any edit clears a shown warning. For example, a valid email and name with the policy
            // unticked leaves the button disabled.
            this.WarningMsg = string.Empty;
            if (this.IsValidEmail(this.EmailAddress) && !string.IsNullOrEmpty(this.DeviceName) && this.IsPolicyAccepted)
                this.IsRegisterDeviceEnabled = true;
            else
                this.IsRegisterDeviceEnabled = false;
        }

        /// <summary>
        /// A null address makes IsMatch throw, and the catch turns that into false. The domain part
        /// is labels ending in dots, then the top-level name, in either case.
        /// </summary>
        bool IsValidEmail(string email)
        {
            try
            {
                var regex = new Regex(@"^[a-zA-Z0-9][-a-zA-Z0-9._]+@([-a-zA-Z0-9]+\.)+[a-zA-Z]{2,5}$", RegexOptions.CultureInvariant | RegexOptions.Compiled);
                return regex.IsMatch(email);
            }
            catch
            {
                return false;
            }
        }

    }

}
