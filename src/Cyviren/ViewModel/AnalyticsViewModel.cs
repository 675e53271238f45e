/*
 * Drives the analytics settings pane as a small page flow of register, mail confirmation and
 * device manager, each backed by a child view model shown through CurrAnalyticsViewModel. On
 * construction it asks the server whether this machine's id is known and, if so, fetches a token
 * and announces the registration before choosing the page. SwitchToUIPage builds a fresh child for
 * each page change, and SubscribeToEvents wires that child's events so they are raised again from
 * this object, which is what outside listeners subscribe to. The name and email captured during
 * registration are kept here and pushed into the device manager page once registration is
 * reported.
 */
using TELVAREN.BravaFen.Runner.Api;
using TELVAREN.BravaFen.Runner.ApiModels;
using TELVAREN.BravaFen.Runner.Service.EventArguments;
using TELVAREN.BravaFen.Runner.Utils;
using System;
using System.Windows.Input;

namespace TELVAREN.BravaFen.Runner.Cyviren.ViewModel
{
    public class AnalyticsViewModel : ViewModelBase
    {
        public event EventHandler<RegDeviceData> RegisteredDeviceEvent;
        public event EventHandler<bool> CancelEvent;
        public event EventHandler<bool> DeviceManagerInitializedEvent;
        public event EventHandler OpenCamSettingsEvent;
        public event EventHandler OnShowAnalyticsEvent;
        public event EventHandler OpenAutoStartSettingsEvent;
        public event EventHandler StartAnalysisEvent;
        public event EventHandler SwitchBackEvent;
        public event EventHandler OnHelpCommandEvt;
        public event EventHandler<bool> CamStateChangedEvent;
        public event EventHandler<bool> OnPeopleCountEvent;
        public event EventHandler<bool> OnHandGestureEvent;
        public event EventHandler OnGetSocketStatusEvent;

        private ViewModelBase _currViewModel;
        public ViewModelBase CurrAnalyticsViewModel
        {
            get
            {
                return _currViewModel;
            }
            set
            {
                _currViewModel = value;
                OnPropertyChanged("CurrAnalyticsViewModel");
            }
        }
        /// <summary>
        /// Starts as PAGE_NONE so the first SwitchToUIPage call always builds a page.
        /// </summary>
        APP_VIEW currAppView = APP_VIEW.PAGE_NONE;

        /// <summary>
        /// These are filled only when a registration is confirmed from the register page; until
        /// then both stay null and OnServerRegisteredEvent passes null on.
        /// </summary>
        private string _deviceName;
        private string _emailID;

        private bool _isRegisteredDevice;
        public bool IsRegisteredDevice
        {
            get { return _isRegisteredDevice; }
            // Only RegisteredDevice raises a change notification: true gives "Detach Device" and
            // false gives "Create Device".
            set
            {
                _isRegisteredDevice = value;
                RegisteredDevice = string.Format("{0} Device", _isRegisteredDevice ? "Detach" : "Create");
            }
        }

        private string _registeredDevice = string.Empty;
        public string RegisteredDevice
        {
            get { return _registeredDevice; }
            set
            {
                _registeredDevice = value;
                OnPropertyChanged("RegisteredDevice");
            }
        }

        private bool _socketConnected;
        public bool SocketConnected
        {
            get { return _socketConnected; }
            set
            {
                _socketConnected = value;
                OnPropertyChanged("SocketConnected");
            }
        }


        public ICommand HelpCommand
        {
            get
            {
                // Each read of this property creates a new RelayCommand.
                return new RelayCommand(OnHelpCommand);
            }
        }

        private void OnHelpCommand(object obj)
        {
            Console.WriteLine("OnHelpCommand");
            OnHelpCommandEvt?.Invoke(this, null);
        }

        public AnalyticsViewModel()
        {
            // Setting this first gives the button the text "Create Device" before the asynchronous
            // check below finishes.
            IsRegisteredDevice = false;
            Init();
        }

        /// <summary>
        /// Runs as async void, so the constructor returns at the first await. Whatever the server
        /// answers, OnServerRegisteredEvent is reached and picks the register or device manager
        /// page; a failed request counts as not registered.
        /// </summary>
        async void Init()
        {
            string deviceId = UUIDHelper.GetUniqueId();
            ExtendedAPIResponse response = await RegisterManagerApiModel.DeviceExists(deviceId);

            string deviceName = string.Empty;
            if (response.IsSuccessStatusCode)
            {
                var res = response.Content as DeviceExistsResponse;
                if (res.data.deviceExist)
                {
                    IsRegisteredDevice = true;

                    // A token is requested only for a device the server already knows. It is sent
                    // on together with the id and name from the server, when one comes.
                    ExtendedAPIResponse responseToken = await RegisterManagerApiModel.GenerateToken(deviceId);
                    deviceName = res.data.deviceName;
                    // If the token response carries no TokenData, the device still counts as
                    // registered, but RegisteredDeviceEvent is not raised.
                    if (responseToken.Content is TokenData)
                    {
                        RegisteredDeviceEvent?.Invoke(this, new RegDeviceData() { IsRegistered = true, DeviceId = res.data.deviceId, DeviceName=res.data.deviceName, DeviceToken = (responseToken.Content as TokenData).token });
                    }
                }
            }            
            OnServerRegisteredEvent(IsRegisteredDevice);
        }

        internal void OnGetDeviceRequest(EventArgs e)
        {
            // Reports CamHelper's current camera connection state to CamStateChangedEvent
            // listeners; the event args are not read.
            CamStateChangedEvent?.Invoke(this, CamHelper.IsCameraConnected());
        }

        /// <summary>
        /// IsRegisteredDevice is set first so that the page choice and the button text agree.
        /// Trace: with e true and no registration done in this session, _deviceName and _emailID
        /// are null, so the manager page falls back to RegistryHelper.DeviceName and keeps the
        /// email it read itself.
        /// </summary>
        internal void OnServerRegisteredEvent(bool e)
        {
            IsRegisteredDevice = e;
            SwitchToUIPage(IsRegisteredDevice ? APP_VIEW.PAGE_DEVICE_MGR : APP_VIEW.PAGE_REGISTER);
            if (IsRegisteredDevice)
            {
                SetDeviceName(_deviceName);
                SetEmailID(_emailID);
            }
        }

        /// <summary>
        /// Only the three child types that SwitchToUIPage builds get subscriptions. The type is
        /// tested on the argument but the casts use _currViewModel; when called from SwitchToUIPage
        /// they are the same object.
        /// </summary>
        void SubscribeToEvents(ViewModelBase viewModel)
        {
            if (viewModel is VibeDeviceManagerViewModel)
            {
                (_currViewModel as VibeDeviceManagerViewModel).InitializedEvent += AnalyticsViewModel_InitializedEvent;
                (_currViewModel as VibeDeviceManagerViewModel).OnShowAnalyticsEvent += AnalyticsViewModel_OnShowAnalyticsEvent;
                (_currViewModel as VibeDeviceManagerViewModel).StartAnalysisEvent += AnalyticsViewModel_StartAnalysisEvent;
                (_currViewModel as VibeDeviceManagerViewModel).OpenAutostartSettingsEvent += AnalyticsViewModel_OpenAutostartSettingsEvent;
                (_currViewModel as VibeDeviceManagerViewModel).CamStateChangedEvent += AnalyticsViewModel_CamStateChangedEvent;
                (_currViewModel as VibeDeviceManagerViewModel).OnHandGestureEvent += AnalyticsViewModel_OnHandGestureEvent;
                (_currViewModel as VibeDeviceManagerViewModel).OnPeopleCountEvent += AnalyticsViewModel_OnPeopleCountEvent;
                (_currViewModel as VibeDeviceManagerViewModel).GetSocketStatusEvent += AnalyticsViewModel_OnGetSocketStatusEvent;
            }
            else if (viewModel is VibeDeviceRegisterViewModel)
            {
                (_currViewModel as VibeDeviceRegisterViewModel).RegisterDeviceConfirmEvent += AnalyticsViewModel_RegisterDeviceConfirmEvent;
            }
            else if (viewModel is DeviceMailRedirectViewModel)
            {
                (_currViewModel as DeviceMailRedirectViewModel).ChangedEmailEvt += AnalyticsViewModel_ChangedEmailEvt;
                (_currViewModel as DeviceMailRedirectViewModel).DeviceRegisteredEvent += AnalyticsViewModel_DeviceRegisteredEvent;
            }
        }

        /// <summary>
        /// Each handler below raises the matching child event again with this view model as sender,
        /// so listeners depend only on AnalyticsViewModel.
        /// </summary>
        private void AnalyticsViewModel_OnShowAnalyticsEvent(object sender, EventArgs e)
        {
            OnShowAnalyticsEvent?.Invoke(this, null);
        }

        private void AnalyticsViewModel_OnGetSocketStatusEvent(object sender, EventArgs e)
        {
            OnGetSocketStatusEvent?.Invoke(this, EventArgs.Empty);
        }

        private void AnalyticsViewModel_OnPeopleCountEvent(object sender, bool e)
        {
            OnPeopleCountEvent?.Invoke(this, e);
        }

        private void AnalyticsViewModel_OnHandGestureEvent(object sender, bool e)
        {
            OnHandGestureEvent?.Invoke(this, e);
        }

        private void AnalyticsViewModel_CamStateChangedEvent(object sender, bool connected)
        {
            CamStateChangedEvent?.Invoke(this, connected);
        }

        private void AnalyticsViewModel_InitializedEvent(object sender, bool e)
        {
            DeviceManagerInitializedEvent?.Invoke(this, e);
        }
        private void AnalyticsViewModel_SwitchBackEvent(object sender, EventArgs e)
        {
            SwitchBackEvent?.Invoke(this, null);
        }
        
        private void AnalyticsViewModel_StartAnalysisEvent(object sender, EventArgs e)
        {
            StartAnalysisEvent?.Invoke(this, null);
        }
        private void AnalyticsViewModel_OpenAutostartSettingsEvent(object sender, EventArgs e)
        {
            OpenAutoStartSettingsEvent?.Invoke(this, null);
        }
        private void AnalyticsViewModel_OpenCameraSettingEvent(object sender, EventArgs e)
        {
            OpenCamSettingsEvent?.Invoke(this, null);
        }
        /// <summary>
        /// Order matters here: the mail page must exist before the model is assigned, and the model
        /// must be assigned before PerformRegistration, which reads it. The name and email are kept
        /// so that OnServerRegisteredEvent can later show them on the manager page.
        /// </summary>
        private void AnalyticsViewModel_RegisterDeviceConfirmEvent(object sender, DeviceRegisterDataModel e)
        {
            Console.WriteLine("BravaFenViewModel_RegisterDeviceConfirmEvent");
            SwitchToUIPage(APP_VIEW.PAGE_MAIL_REDIRECTION);
            if (_currViewModel is DeviceMailRedirectViewModel)
            {
                (_currViewModel as DeviceMailRedirectViewModel).deviceRegisterDataModel = e;
                _deviceName = e.DeviceName;
                _emailID = e.EmailAddress;
                (_currViewModel as DeviceMailRedirectViewModel).PerformRegistration();
            }
        }

        /// <summary>
        /// Going back to the register page builds a new register view model, and assigning the
        /// model refills its email and name fields from the earlier attempt.
        /// </summary>
        private void AnalyticsViewModel_ChangedEmailEvt(object sender, DeviceRegisterDataModel e)
        {
            Console.WriteLine("BravaFenViewModel_ChangedEmailEvt");
            SwitchToUIPage(APP_VIEW.PAGE_REGISTER);
            if (_currViewModel is VibeDeviceRegisterViewModel)
            {
                (_currViewModel as VibeDeviceRegisterViewModel).deviceRegisterDataModel = e;
            }
        }

        /// <summary>
        /// Passes on the registration result from the mail page unchanged; IsRegistered there is
        /// false when either the request or the token fails.
        /// </summary>
        private void AnalyticsViewModel_DeviceRegisteredEvent(object sender, RegDeviceData e)
        {
            Console.WriteLine("BravaFenViewModel_DeviceRegisteredEvent");
            RegisteredDeviceEvent?.Invoke(this,e);
        }

        /// <summary>
        /// Asking for the page already shown does nothing, so its view model and subscriptions are
        /// kept. Example: after Init shows PAGE_DEVICE_MGR, a second call with PAGE_DEVICE_MGR
        /// returns at once.
        /// </summary>
        public void SwitchToUIPage(APP_VIEW _view)
        {
            if (currAppView == _view)
                return;

            switch (_view)
            {
                case APP_VIEW.PAGE_REGISTER:
                    CurrAnalyticsViewModel = new VibeDeviceRegisterViewModel();
                    break;
                case APP_VIEW.PAGE_MAIL_REDIRECTION:
                    CurrAnalyticsViewModel = new DeviceMailRedirectViewModel();
                    break;
                case APP_VIEW.PAGE_DEVICE_MGR:
                    CurrAnalyticsViewModel = new VibeDeviceManagerViewModel();
                    break;
            }
            currAppView = _view;
            // Subscription happens after the new page is stored, so the child's events reach this
            // object's listeners.
            SubscribeToEvents(CurrAnalyticsViewModel);
        }

        /// <summary>
        /// This method and the setters below forward only while the device manager page is current;
        /// on any other page the call has no effect.
        /// </summary>
        internal void SensingStateChanged(SensingStatusEventArgs e)
        {
            if(CurrAnalyticsViewModel is VibeDeviceManagerViewModel) 
            { 
                (CurrAnalyticsViewModel as VibeDeviceManagerViewModel).SensingStateChanged(e);
            }
        }

        internal void SocketStateChanged(bool v)
        {
            if (CurrAnalyticsViewModel is VibeDeviceManagerViewModel)
            {
                (CurrAnalyticsViewModel as VibeDeviceManagerViewModel).SocketStateChanged(v);
            }
        }

        internal void SetDeviceName(string deviceName)
        {
            if (CurrAnalyticsViewModel is VibeDeviceManagerViewModel)
            {
                (CurrAnalyticsViewModel as VibeDeviceManagerViewModel).SetDeviceName(deviceName);
            }
        }
        internal void SetEmailID(string emailID)
        {
            if (CurrAnalyticsViewModel is VibeDeviceManagerViewModel)
            {
                (CurrAnalyticsViewModel as VibeDeviceManagerViewModel).SetEmailID(emailID);
            }
        }
    }
}
