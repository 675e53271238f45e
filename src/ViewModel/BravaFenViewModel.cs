/*
 * Hosts the page shown in the runner's main window and routes events between the page view models
 * and the window. The constructor starts an asynchronous check of this machine's id against the
 * server and switches to the device manager page. SwitchToUIPage builds a fresh view model for
 * each page and SubscribeToEvents wires its events to handlers here, most of which re-raise them
 * unchanged with this object as sender. Registration moves from the register page to the mail
 * redirection page, and back to the register page if the email is changed. A server confirmation
 * then returns to the device manager page. Calls from outside, such as socket, sensing and name
 * updates, reach the current page only while it is a DeviceManagerViewModel.
 */
using TELVAREN.BravaFen.Runner.Api;
using TELVAREN.BravaFen.Runner.ApiModels;
using TELVAREN.BravaFen.Runner.Service.EventArguments;
using System;

namespace TELVAREN.BravaFen.Runner.ViewModel
{
    public class BravaFenViewModel : ViewModelBase
    { 
        /// <summary>
        /// The page currently shown. It is replaced, not reused, whenever SwitchToUIPage moves to a
        /// different page.
        /// </summary>
        private ViewModelBase _currViewModel;
        /// <summary>
        /// Starts as PAGE_NONE, so the first SwitchToUIPage call with any other value always builds
        /// a view model.
        /// </summary>
        private APP_VIEW currAppView = APP_VIEW.PAGE_NONE;
        /// <summary>
        /// Name from the last registration confirmed on the register page, kept so
        /// OnServerRegisteredEvent can hand it to the device manager page afterwards.
        /// </summary>
        private string _deviceName;
        private string _registeredDevice = string.Empty;
        private bool _isRegisteredDevice;
        private bool _socketConnected;

        public event EventHandler<bool> LoadingEvt;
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

        public ViewModelBase CurrViewModel
        {
            get { return _currViewModel; }
            set
            { 
                _currViewModel = value;
                OnPropertyChanged("CurrViewModel");
            }
        }

        /// <summary>
        /// Has no change notification of its own; the UI sees a change through RegisteredDevice,
        /// which this setter rewrites as the button text. For example, true gives "Detach Device".
        /// </summary>
        public bool IsRegisteredDevice
        {
            get { return _isRegisteredDevice; }
            set
            {
                _isRegisteredDevice = value;
                RegisteredDevice = _isRegisteredDevice ? "Detach Device" : "Create Device";
            }
        }

        public string RegisteredDevice
        {
            get { return _registeredDevice; }
            set
            {
                _registeredDevice = value;
                OnPropertyChanged("RegisteredDevice");
            }
        }

        public bool SocketConnected
        {
            get { return _socketConnected; }
            set
            {
                _socketConnected = value;
                OnPropertyChanged("SocketConnected");
            }
        }

        //Help Window 
        public System.Windows.Input.ICommand HelpCommand
        {
            // Each read builds a new RelayCommand, so the binding holds whichever instance it read
            // last.
            get { return new RelayCommand(OnHelpCommand); }
        }

        private void OnHelpCommand(object obj)
        {
            Console.WriteLine("OnHelpCommand"); 

            OnHelpCommandEvt?.Invoke(this, null);
        }


        //constructor
        public BravaFenViewModel()
        {
            // Setting the flag here gives RegisteredDevice its "Create Device" text before Init
            // runs.
            IsRegisteredDevice = false;

            // Init is async void and is not awaited, so the constructor returns after its first
            // await, and any exception after that point is not seen here.
            Init();
        }

        /// <summary>
        /// Asks the server whether this machine's id is registered and, if it is, gets a token and,
        /// when one comes, raises RegisteredDeviceEvent.
        /// </summary>
        private async void Init()
        { 
            // The same id is used both for the existence check and for the token request.
            string deviceId = TELVAREN.BravaFen.Runner.Utils.UUIDHelper.GetUniqueId();
            TELVAREN.BravaFen.Runner.Utils.ExtendedAPIResponse devExists = await RegisterManagerApiModel.DeviceExists(deviceId);

            string devName = string.Empty;
            // The device manager page is shown after the existence call returns, whatever its
            // result, so a failed call still lands on this page with an empty name.
            SwitchToUIPage(APP_VIEW.PAGE_DEVICE_MGR);
            if (devExists.IsSuccessStatusCode)
            {
                // The cast yields null if Content holds another type, and the next line then reads
                // data from it.
                DeviceExistsResponse res = devExists.Content as DeviceExistsResponse;
                if (res.data.deviceExist)
                {
                    IsRegisteredDevice = true;

                    // The event that opens the socket link is raised only when a token was had;
                    // without one the page still shows the registered device.
                    TELVAREN.BravaFen.Runner.Utils.ExtendedAPIResponse generatedToken = await RegisterManagerApiModel.GenerateToken(deviceId);
                    devName = res.data.deviceName;
                    // A type test is used rather than the status code; any other content skips the
                    // event, and the name is still set below.
                    if (generatedToken.Content is TokenData)
                    {
                        RegisteredDeviceEvent?.Invoke(this, new RegDeviceData() { IsRegistered = true, DeviceId = res.data.deviceId, DeviceName = res.data.deviceName, DeviceToken = (generatedToken.Content as TokenData).token });
                    }
                } 
            }
            // With an empty name, DeviceManagerViewModel.SetDeviceName falls back to the name
            // stored in the registry.
            SetDeviceName(devName); 
        }

        //Get camera connection status
        internal void OnGetDeviceRequest(EventArgs e)
        {
            // Reports the camera state read on the spot through CamHelper rather than a cached
            // value.
            CamStateChangedEvent?.Invoke(this, TELVAREN.BravaFen.Runner.Utils.CamHelper.IsCameraConnected());
        }

        //Server request to Register device
        internal void OnServerRegisteredEvent(bool e)
        {
             IsRegisteredDevice = e;
             // If the device manager page is already shown, SwitchToUIPage returns early and the
             // existing view model is kept.
             SwitchToUIPage(IsRegisteredDevice?APP_VIEW.PAGE_DEVICE_MGR: APP_VIEW.PAGE_REGISTER);
             if(IsRegisteredDevice)
             {
                  // Passes on the name stored when the register page confirmed; if no registration
                  // happened in this session it is null, and the page falls back to the registry
                  // name.
                  SetDeviceName(_deviceName);
             }  
        }

        /// <summary>
        /// Called only from SwitchToUIPage with CurrViewModel, so the type test on the argument and
        /// the casts of _currViewModel refer to the same object. Each page type has its own set of
        /// handlers; a type not listed gets none.
        /// </summary>
        private void SubscribeToEvents(ViewModelBase viewModel)
        {
            if (viewModel is DeviceManagerViewModel)
            {
                (_currViewModel as DeviceManagerViewModel).WaitingEvent += ViewModel_WaitingEvent;
                (_currViewModel as DeviceManagerViewModel).InitializedEvent += BravaFenViewModel_InitializedEvent;
                (_currViewModel as DeviceManagerViewModel).OpenCameraSettingEvent += BravaFenViewModel_OpenCameraSettingEvent;
                (_currViewModel as DeviceManagerViewModel).OnShowAnalyticsEvent += BravaFenViewModel_OnShowAnalyticsEvent;
                (_currViewModel as DeviceManagerViewModel).CamStateChangedEvent += BravaFenViewModel_CamStateChangedEvent;
                (_currViewModel as DeviceManagerViewModel).OnHandGestureEvent += BravaFenViewModel_OnHandGestureEvent;
                (_currViewModel as DeviceManagerViewModel).GetSocketStatusEvent += BravaFenViewModel_OnGetSocketStatusEvent;
                (_currViewModel as DeviceManagerViewModel).StartAnalysisEvent += BravaFenViewModel_StartAnalysisEvent;
                (_currViewModel as DeviceManagerViewModel).OpenAutostartSettingsEvent += BravaFenViewModel_OpenAutostartSettingsEvent;
                (_currViewModel as DeviceManagerViewModel).OnPeopleCountEvent += BravaFenViewModel_OnPeopleCountEvent;
            }
            else if(viewModel is AutoStartSettingsViewModel)
            {
                (_currViewModel as AutoStartSettingsViewModel).SwitchBackEvent += BravaFenViewModel_SwitchBackEvent;
            }
            else if(viewModel is DeviceRegisterViewModel)
            {
                (_currViewModel as DeviceRegisterViewModel).WaitingEvent += ViewModel_WaitingEvent;
                (_currViewModel as DeviceRegisterViewModel).RegisterDeviceConfirmEvent += BravaFenViewModel_RegisterDeviceConfirmEvent;
            }
            else if(viewModel is DeviceMailRedirectViewModel)
            {
                (_currViewModel as DeviceMailRedirectViewModel).ChangedEmailEvt += BravaFenViewModel_ChangedEmailEvt;
                (_currViewModel as DeviceMailRedirectViewModel).DeviceRegisteredEvent += BravaFenViewModel_DeviceRegisteredEvent;
            }
        }

        private void BravaFenViewModel_OnGetSocketStatusEvent(object sender, EventArgs e)
        {
            OnGetSocketStatusEvent?.Invoke(this, EventArgs.Empty);
        }

        private void BravaFenViewModel_OnPeopleCountEvent(object sender, bool e)
        {
            OnPeopleCountEvent?.Invoke(this, e);
        }

        private void BravaFenViewModel_OnHandGestureEvent(object sender, bool e)
        {
            OnHandGestureEvent?.Invoke(this, e);
        }

        private void BravaFenViewModel_CamStateChangedEvent(object sender, bool connected)
        {
            CamStateChangedEvent?.Invoke(this, connected);
        }

        private void BravaFenViewModel_InitializedEvent(object sender, bool e)
        {
            DeviceManagerInitializedEvent?.Invoke(this, e);
        }

        private void BravaFenViewModel_SwitchBackEvent(object sender, EventArgs e)
        {
            SwitchBackEvent?.Invoke(this, null);
        }

        private void BravaFenViewModel_StartAnalysisEvent(object sender, EventArgs e)
        {
            StartAnalysisEvent?.Invoke(this, null);
        }

        private void BravaFenViewModel_OpenAutostartSettingsEvent(object sender, EventArgs e)
        {
            OpenAutoStartSettingsEvent?.Invoke(this, null);
        }

        private void BravaFenViewModel_OnShowAnalyticsEvent(object sender, EventArgs e)
        {
            OnShowAnalyticsEvent?.Invoke(this, null);
        }

        private void BravaFenViewModel_OpenCameraSettingEvent(object sender, EventArgs e)
        {
            OpenCamSettingsEvent?.Invoke(this, null);
        }

        private void BravaFenViewModel_RegisterDeviceConfirmEvent(object sender, DeviceRegisterDataModel e)
        {
            Console.WriteLine("BravaFenViewModel_RegisterDeviceConfirmEvent");
            // The new page is built before the data is handed over, so PerformRegistration below
            // runs on the fresh mail redirection view model.
            SwitchToUIPage(APP_VIEW.PAGE_MAIL_REDIRECTION);

            if (_currViewModel is DeviceMailRedirectViewModel)
            {
                (_currViewModel as DeviceMailRedirectViewModel).deviceRegisterDataModel = e;
                // Kept so OnServerRegisteredEvent can later show the name typed on the register
                // page.
                _deviceName = e.DeviceName;
                (_currViewModel as DeviceMailRedirectViewModel).PerformRegistration();
            }
        }

        private void BravaFenViewModel_ChangedEmailEvt(object sender, DeviceRegisterDataModel e)
        {
            Console.WriteLine("BravaFenViewModel_ChangedEmailEvt");
            // Returns to a new register view model and copies the entered data back into it, so
            // the form opens with the earlier values.
            SwitchToUIPage(APP_VIEW.PAGE_REGISTER);

            if (_currViewModel is DeviceRegisterViewModel)
            {
                (_currViewModel as DeviceRegisterViewModel).deviceRegisterDataModel = e ;
            }
        }

        private void BravaFenViewModel_DeviceRegisteredEvent(object sender, RegDeviceData e)
        {
            Console.WriteLine("BravaFenViewModel_DeviceRegisteredEvent");
            // The same event Init raises for a device already registered, so the window handles
            // both paths through one subscription.
            RegisteredDeviceEvent?.Invoke(this, e);
        }

        private void ViewModel_WaitingEvent(object sender, bool e)
        {
            // Forwards the loading flag from the register and device manager pages; unlike the
            // other forwards it calls Invoke without a null check.
            LoadingEvt.Invoke(this, e);
        }

        public void SwitchToUIPage(APP_VIEW _view)
        {
            //not to switch page if current page is the same
            if(currAppView == _view)
            {
                return;
            }

            // A value with no case keeps the old view model but still subscribes to it again.
            switch (_view)
            {
                case APP_VIEW.PAGE_REGISTER:
                    CurrViewModel = new DeviceRegisterViewModel();
                    break;
                case APP_VIEW.PAGE_MAIL_REDIRECTION:
                    CurrViewModel = new DeviceMailRedirectViewModel();
                    break;

                case APP_VIEW.PAGE_DEVICE_MGR:
                    CurrViewModel = new DeviceManagerViewModel();
                    break;
                case APP_VIEW.PAGE_SETTING:
                    CurrViewModel = new AutoStartSettingsViewModel();
                    break;
            }

            // Recorded only after a real switch, so a later call with the same value returns
            // early. For example, Init then OnServerRegisteredEvent(true) both ask for
            // PAGE_DEVICE_MGR, and the second call keeps the first view model.
            currAppView = _view;

            // Subscribes after CurrViewModel is set, because SubscribeToEvents attaches to the
            // field rather than to its argument.
            SubscribeToEvents(CurrViewModel);
        }

        /// <summary>
        /// Sensing, socket and name updates are dropped while any other page is shown; they are not
        /// stored for later.
        /// </summary>
        internal void SensingStateChanged(SensingStatusEventArgs e)
        {
            if(CurrViewModel is DeviceManagerViewModel)
            {
                (CurrViewModel as DeviceManagerViewModel).SensingStateChanged(e);
            }
        }

        internal void SocketStateChanged(bool v)
        {
            if (CurrViewModel is DeviceManagerViewModel)
            {
                (CurrViewModel as DeviceManagerViewModel).SocketStateChanged(v);
            }
        }

        internal void SetDeviceName(string deviceName)
        {
            if (CurrViewModel is DeviceManagerViewModel)
            {
                (CurrViewModel as DeviceManagerViewModel).SetDeviceName(deviceName);
            }
        }
    }
}
