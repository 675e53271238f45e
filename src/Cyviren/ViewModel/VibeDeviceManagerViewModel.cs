/*
 * Backs the device manager page, which shows the registered device name and the email address. On
 * construction it reads the email from BravaFen\cred.txt under the user directory, the file the
 * register page writes, and starts an asynchronous server lookup of this machine's device name
 * into devName. AnalyticsViewModel later calls SetDeviceName and SetEmailID and forwards sensing
 * and socket state to it. ShowAnalyticsCommand raises OnShowAnalyticsEvent for AnalyticsViewModel
 * to pass on.
 */
using TELVAREN.BravaFen.Runner.ApiModels;
using TELVAREN.BravaFen.Runner.Service.EventArguments;
using TELVAREN.BravaFen.Runner.Utils;
using System;
using System.Linq;
using System.Windows.Input;

namespace TELVAREN.BravaFen.Runner.Cyviren.ViewModel
{
    public class VibeDeviceManagerViewModel : ViewModelBase
    {
        string devName = null;

        public event EventHandler<bool> WaitingEvent;
        public event EventHandler<bool> InitializedEvent;
        public event EventHandler<bool> CamStateChangedEvent;
        public event EventHandler<bool> OnPeopleCountEvent;
        public event EventHandler<bool> OnHandGestureEvent;
        public event EventHandler OnShowAnalyticsEvent;
        public event EventHandler OpenAutostartSettingsEvent;
        public event EventHandler StartAnalysisEvent;
        public event EventHandler GetSocketStatusEvent;

        public VibeDeviceManagerViewModel()
        {
            Init();

            string dirPath = Helper.GetUserDir() + "\\BravaFen";
            if (System.IO.Directory.Exists(dirPath))
            {
                string filePath = dirPath + "\\cred.txt";
                if (System.IO.File.Exists(filePath))
                {
                    // Open the file to read from.
                    using (System.IO.StreamReader sr = System.IO.File.OpenText(filePath))
                    {
                        string s = "";
                        while ((s = sr.ReadLine()) != null)
                        {
                            EmailAddress = s;
                        }
                    }
                }
            }

            DeviceName = devName;
        }

        /// <summary>
        /// Looks up this machine's id on the server and, for a known device, requests a token
        /// without reading the reply. It stores the server's device name in devName, or an empty
        /// string if the device is unknown or the request fails.
        /// </summary>
        async void Init()
        {
            string deviceId = UUIDHelper.GetUniqueId();
            ExtendedAPIResponse response = await RegisterManagerApiModel.DeviceExists(deviceId);

            string deviceName = string.Empty;
            if (response.IsSuccessStatusCode)
            {
                var res = response.Content as TELVAREN.BravaFen.Runner.Api.DeviceExistsResponse;
                if (res.data.deviceExist)
                {
                    await RegisterManagerApiModel.GenerateToken(deviceId);
                    deviceName = res.data.deviceName;
                }
            }

            devName = deviceName;
        }

        public ICommand ShowAnalyticsCommand
        {
            get
            {
                return new RelayCommand(OnShowAnalytics);
            }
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

        private string _deviceName;
        public string DeviceName
        {
            get { return _deviceName; }
            set
            {
                _deviceName = value;
                OnPropertyChanged("DeviceName");
            }
        }

        internal void SensingStateChanged(SensingStatusEventArgs e)
        {
        }

        internal void SocketStateChanged(bool socketReady)
        {
        }

        /// <summary>
        /// Null or empty names fall back to RegistryHelper.DeviceName, and the shown name is
        /// written back there. Example: "Desk-2" is shown and stored; null shows the stored name
        /// and stores it again.
        /// </summary>
        internal void SetDeviceName(string deviceName)
        {
            DeviceName = !string.IsNullOrEmpty(deviceName) ? deviceName : RegistryHelper.DeviceName;
            RegistryHelper.DeviceName = DeviceName;
        }

        /// <summary>
        /// Null or empty input keeps the current email, such as the one read from cred.txt.
        /// </summary>
        internal void SetEmailID(string emailID)
        {
            if (!string.IsNullOrEmpty(emailID))
            {
                EmailAddress = emailID;
            }
        }

        private void OnShowAnalytics(object obj)
        {
            OnShowAnalyticsEvent?.Invoke(this, null);
        }
    }
}
