/*
 * Backs the page shown while a registration request is in flight. The owner assigns
 * deviceRegisterDataModel and then calls PerformRegistration, which sends the email, id and name
 * to the server, asks for a token on success, and reports the outcome through
 * DeviceRegisteredEvent. ChangeEmailCommand hands the same model back through ChangedEmailEvt so
 * the register page can be refilled.
 */
using TELVAREN.BravaFen.Runner.ApiModels;
using TELVAREN.BravaFen.Runner.Utils;
using log4net;
using System;
using System.Windows.Input;

namespace TELVAREN.BravaFen.Runner.Cyviren.ViewModel
{
    public class DeviceMailRedirectViewModel : ViewModelBase
    {
        public event EventHandler<DeviceRegisterDataModel> ChangedEmailEvt;
        public event EventHandler<RegDeviceData> DeviceRegisteredEvent;

        protected static readonly ILog log = LogManager.GetLogger(typeof(DeviceMailRedirectViewModel));

        /// <summary>
        /// Static, so the last non-empty email assigned through deviceRegisterDataModel is shared
        /// by every instance and outlives this page.
        /// </summary>
        public static string emailID = null;

        private DeviceRegisterDataModel _deviceRegisterDataModel = null;
        public DeviceRegisterDataModel deviceRegisterDataModel
        {
            get { return _deviceRegisterDataModel; }
            // The value must not be null, because its EmailAddress is read; an empty email leaves
            // EmailAddress and emailID unchanged.
            set
            {
                _deviceRegisterDataModel = value;
                if (!string.IsNullOrEmpty(_deviceRegisterDataModel.EmailAddress))
                {
                    EmailAddress = _deviceRegisterDataModel.EmailAddress;
                    emailID = EmailAddress;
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
                OnPropertyChanged("EmailAddress");
            }
        }

        public ICommand ChangeEmailCommand
        {
            get { return new RelayCommand(OnChangeEmail); }
        }

        void OnChangeEmail(object obj)
        {
            // Sends the current model, which is null if it was never assigned.
            ChangedEmailEvt?.Invoke(this, deviceRegisterDataModel);
        }

        /// <summary>
        /// deviceRegisterDataModel must be set first. Only a successful request that also gets a
        /// token reports IsRegistered = true and carries it; otherwise the token is an empty string.
        /// </summary>
        public async void PerformRegistration()
        {
            ExtendedAPIResponse response = await RegisterManagerApiModel.DeviceRegisterRequest(deviceRegisterDataModel.EmailAddress, deviceRegisterDataModel.DeviceId, deviceRegisterDataModel.DeviceName);
            if (response.IsSuccessStatusCode)
            {
                Console.WriteLine("device register success");
                ExtendedAPIResponse responseToken = await RegisterManagerApiModel.GenerateToken(deviceRegisterDataModel.DeviceId);
                TELVAREN.BravaFen.Runner.Api.TokenData tokenData = responseToken.Content as TELVAREN.BravaFen.Runner.Api.TokenData;
                // DeviceName is not set in either report; AnalyticsViewModel keeps the name from
                // the confirm event instead.
                DeviceRegisteredEvent?.Invoke(this, new RegDeviceData() { IsRegistered = tokenData != null, DeviceId = deviceRegisterDataModel.DeviceId, DeviceToken = tokenData != null ? tokenData.token : "" });
            } else
            {
                DeviceRegisteredEvent?.Invoke(this, new RegDeviceData() { IsRegistered = false, DeviceId = deviceRegisterDataModel.DeviceId, DeviceToken = "" });
            }
        }
    }
}
