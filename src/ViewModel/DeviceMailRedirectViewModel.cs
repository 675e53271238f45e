/*
 * Holds registration data handed in from elsewhere and shows its email. It raises ChangedEmailEvt
 * with that same data model when the change-email command runs. PerformRegistration sends a
 * register request and, on success, a token request, then reports the outcome through
 * DeviceRegisteredEvent. deviceRegisterDataModel must be set before either command or registration
 * runs.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Drawing.Imaging;
using System.Windows.Controls;
using System.Windows.Interop;
using TELVAREN.BravaFen.Runner.Api;
using TELVAREN.BravaFen.Runner.Utils;
using log4net;

namespace TELVAREN.BravaFen.Runner.ViewModel
{
    public class DeviceMailRedirectViewModel : ViewModelBase
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(DeviceMailRedirectViewModel));

        public event EventHandler<DeviceRegisterDataModel> ChangedEmailEvt;

        public event EventHandler<RegDeviceData> DeviceRegisteredEvent;

        private DeviceRegisterDataModel _deviceRegisterDataModel = null;
        public DeviceRegisterDataModel deviceRegisterDataModel
        {
            get { return _deviceRegisterDataModel; }
            // The incoming value is read at once, so assigning null throws. An empty email leaves
            // the current EmailAddress in place.
            set
            {
                _deviceRegisterDataModel = value;
                if (!string.IsNullOrEmpty(_deviceRegisterDataModel.EmailAddress))
                {
                    this.EmailAddress = _deviceRegisterDataModel.EmailAddress;
                }

            }
        }

        public DeviceMailRedirectViewModel()
        {
        }

        private string _emailAddress;
        public string EmailAddress
        {
            get { return _emailAddress; }
            set
            {
                _emailAddress = value;
                this.OnPropertyChanged("EmailAddress");
            }
        }

        public ICommand ChangeEmailCommand
        {
            get
            {
                return new RelayCommand(OnChangeEmail);
            }
        }

        void OnChangeEmail(object obj)
        {
            this.ChangedEmailEvt?.Invoke(this, deviceRegisterDataModel);
        }

        /// <summary>
        /// async void means exceptions here cannot be awaited by callers. A failed request, or one
        /// that gets no token, raises DeviceRegisteredEvent with IsRegistered false and an empty
        /// token.
        /// </summary>
        public async void PerformRegistration()
        {
            // Sends the data model's email, not the EmailAddress property, so edits to the bound
            // field are not used here.
            var response = await ApiModels.RegisterManagerApiModel.DeviceRegisterRequest(deviceRegisterDataModel.EmailAddress, deviceRegisterDataModel.DeviceId, deviceRegisterDataModel.DeviceName);
            if (response.IsSuccessStatusCode)
            {
                Console.WriteLine("device register success");
                var tokenResponse = await ApiModels.RegisterManagerApiModel.GenerateToken(deviceRegisterDataModel.DeviceId);
                // The as cast yields null when the content is not TokenData. IsRegistered then
                // becomes false and the token empty, even though registration itself succeeded.
                TokenData token = tokenResponse.Content as TokenData;
                // DeviceName is not filled in, so handlers receive it as null.
                RegDeviceData regDeviceData = new RegDeviceData { IsRegistered = token != null, DeviceId = deviceRegisterDataModel.DeviceId, DeviceToken = token != null ? token.token : "" };
                this.DeviceRegisteredEvent?.Invoke(this, regDeviceData);
            }
            else
            {
                RegDeviceData regDeviceData = new RegDeviceData { IsRegistered = false, DeviceId = deviceRegisterDataModel.DeviceId, DeviceToken = "" };
                this.DeviceRegisteredEvent?.Invoke(this, regDeviceData);
            }
        }


    }
}
