/*
 * Backs the device manager page, showing camera, feed and server-link state and exposing buttons
 * that are passed up as events. The constructor starts two dispatcher timers: one checks the
 * camera every 5 seconds, and one asks for the socket status every 60 seconds. It also raises
 * StartAnalysisEvent after 5 seconds. On the first camera state change, a background thread starts
 * polling the native layer every 800 ms and updates the same properties. Setting any of the three
 * status properties also raises InitializedEvent with the last recorded camera state. Calls from
 * BravaFenViewModel update sensing, socket and name state.
 */
using TELVAREN.BravaFen.Runner.Service.EventArguments;
using TELVAREN.BravaFen.Runner.Utils;
using log4net;
using System;
using System.Threading.Tasks;
using System.Windows.Media;

namespace TELVAREN.BravaFen.Runner.ViewModel
{
    public class DeviceManagerViewModel : ViewModelBase
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(DeviceManagerViewModel));

        #region TASK_RUNNER

        private string _deviceName;
        private Brush _gridcolor;
        private bool _isShowAnalyticsEnabled;
        private bool _isCameraSettingsEnabled;
        private bool _isLoading;

        /// <summary>
        /// Static, so it is shared by every instance: the first instance to see a change sets it,
        /// and each polling loop runs while it stays true.
        /// </summary>
        public static bool _checkLiveStatus = false;
        private System.Management.ManagementEventWatcher watcher;
        private System.Management.WqlEventQuery connectedQuery;
        private bool isCameraConnected;
        /// <summary>
        /// Start-up texts shown until the first camera check fills them in; the status bar says it
        /// is loading.
        /// </summary>
        private string _cameraConnStatus = " ";
        private string _cameraConnStatusBar = "BravaFen Loading...";

        private System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
        private string _serverLinkStatus = "Device Offline";

        public event EventHandler OpenCameraSettingEvent;
        public event EventHandler OnShowAnalyticsEvent;
        public event EventHandler<bool> WaitingEvent;
        public event EventHandler<bool> InitializedEvent;
        public event EventHandler<bool> CamStateChangedEvent;

        public event EventHandler<bool> OnPeopleCountEvent;
        public event EventHandler<bool> OnHandGestureEvent;
        public event EventHandler OpenAutostartSettingsEvent;
        public event EventHandler StartAnalysisEvent;
        public event EventHandler GetSocketStatusEvent;

        System.Windows.Threading.DispatcherTimer _socketStatusTimer;
        /// <summary>
        /// Intervals are whole seconds, passed to TimeSpan as the seconds field.
        /// </summary>
        int _socketStatusTimerInterval = 60; // in seconds

        System.Windows.Threading.DispatcherTimer _cameraStatusTimer;
        int _cameraStatusTimerInterval = 5; // in seconds

        private int counter = 0;
        private System.Threading.Thread _statusThread;
        bool camConnected = false;
        bool first = true;

        public DeviceManagerViewModel()
        {
            watcher = new System.Management.ManagementEventWatcher();
            IsShowAnalyticsEnabled = false;
            IsCameraSettingsEnabled = false;
            IsSocketReady = false;
            IsLoading = true;
            GridColor = (Brush)converter.ConvertFromString("#64335AFB");

            // This DispatcherTimer overload starts the timer straight away and runs its callback
            // on the application dispatcher, so camera checks start with construction.
            _cameraStatusTimer = new System.Windows.Threading.DispatcherTimer(new TimeSpan(0, 0, _cameraStatusTimerInterval), System.Windows.Threading.DispatcherPriority.Normal, CameraConnectedDelegate, System.Windows.Application.Current.Dispatcher);
            _socketStatusTimer = new System.Windows.Threading.DispatcherTimer(new TimeSpan(0, 0, _socketStatusTimerInterval), System.Windows.Threading.DispatcherPriority.Normal, SocketConnectedDelegate, System.Windows.Application.Current.Dispatcher);

            // Shows the name stored in the registry until SetDeviceName supplies another.
            DeviceName = RegistryHelper.DeviceName;
            //start analysis regardless of the camera is present or not after 5 sec
            Task.Delay(5000).ContinueWith(t =>
            {
                StartAnalysisEvent?.Invoke(this, EventArgs.Empty);

            });
        }


        /// <summary>
        /// Added and removed devices both run the same full check, which reads the current state
        /// rather than trusting which event arrived.
        /// </summary>
        private void OnDeviceRemoved(Windows.Devices.Enumeration.DeviceWatcher sender, Windows.Devices.Enumeration.DeviceInformationUpdate args)
        {
            Console.WriteLine("CBMS Camera disconnected");

            CameraConnectedDelegate(this, EventArgs.Empty);
        }

        private void OnDeviceAdded(Windows.Devices.Enumeration.DeviceWatcher sender, Windows.Devices.Enumeration.DeviceInformation args)
        {
            Console.WriteLine("CBMS Camera connected");
            CameraConnectedDelegate(this, EventArgs.Empty);
        }


        /// <summary>
        /// Does work only when CamHelper's answer differs from the last recorded one, or on the
        /// first call. For example, on the first tick CamHelper returns true, native IsConnected is
        /// 1 and FeedStarted is 0: the wait message is shown and camConnected becomes true. conn
        /// stays true, so the red status is skipped, and CamStateChangedEvent(true) is raised.
        /// Later ticks that still get true do nothing, and the polling thread takes over the
        /// updates.
        /// </summary>
        private void CameraConnectedDelegate(object sender, EventArgs e)
        {
            bool conn = CamHelper.IsCameraConnected();
            if (camConnected != conn || first)
            {
                // A value of -1 means the state is not known yet; the change is left for the next
                // timer tick, so the UI thread is not held while the driver starts.
                if (CppNative.IsConnected() == -1)
                {
                    return;
                }
                // Reached only once the native state is known, so first and camConnected stay
                // unchanged while it reports -1 and the same change is tried again.
                first = false;
                // camConnected keeps the CamHelper answer, while the branches below use the native
                // state, so the two sources can disagree.
                camConnected = conn;

                if (CppNative.IsConnected() == 0)  // Not Connected State
                {
                    IsShowAnalyticsEnabled = false;
                    IsCameraSettingsEnabled = false;
                    System.Threading.Thread.Sleep(300);
                    IsLoading = true;
                    // The native state overrides the CamHelper answer for the red status and the
                    // event raised below.
                    conn = false;
                    isCameraConnected = false;
                }
                else if (CppNative.IsConnected() == 1)  // Connected state
                {
                    System.Threading.Thread.Sleep(200);

                    if (CppNative.FeedStarted() == 1)   // Feed start
                    {
                        IsShowAnalyticsEnabled = true;
                        IsCameraSettingsEnabled = true;
                        IsLoading = false;
                        conn = true;
                        isCameraConnected = true;
                        CameraConnStatus = string.Format("Connected and Ready");
                        CameraConnStatusBar = DeviceName;
                        GridColor = (Brush)converter.ConvertFromString("#64335AFB");
                    }
                    else  // Feed stop
                    {
                        CameraConnStatus = string.Format("Please wait while device initializes");
                        CameraConnStatusBar = string.Format("BravaFen Loading...");
                        GridColor = (Brush)converter.ConvertFromString("#64335AFB");
                    }
                }
                // One polling thread per page, started on the first change; it runs in the
                // background, so it does not keep the process alive.
                _checkLiveStatus = true;
                if (_statusThread == null)
                {
                    _statusThread = new System.Threading.Thread(ConnectionStatus) { IsBackground = true };
                    _statusThread.Start();
                }
                System.Threading.Thread.Sleep(100);

                if (!conn)
                {
                    // Runs synchronously when already on the UI thread, as on a timer tick.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        CameraConnStatus = string.Format("Not connected to Vibe Camera.\nPlease connected the USB cable.");
                        CameraConnStatusBar = string.Format("Camera not connected");
                        GridColor = (Brush)converter.ConvertFromString("#BB4512");
                    });
                }
                // Reports the final conn, which is the native result when IsConnected was 0 or the
                // feed had started, and the CamHelper result otherwise.
                CamStateChangedEvent?.Invoke(this, conn);
            } 
        }

        private void USBDConnectedEvent(object sender, System.Management.EventArrivedEventArgs e)
        {
            isCameraConnected = false;
        }

        /// <summary>
        /// Polls the native layer about every 800 ms, plus 200 ms when it is connected and still
        /// waiting for the feed. notyet lets the connected branch run until the feed starts and is
        /// reset by a disconnect. For example, the states 1 with feed 0, then 1 with feed 1, then
        /// 1, then 0 give the wait message, then Ready with an event of true, then nothing, then
        /// the red status.
        /// </summary>
        private void ConnectionStatus()
        {
            bool notyet = true;
            while (_checkLiveStatus)
            {
                if (CppNative.IsConnected() == 0)  // Not connected
                {
                    IsShowAnalyticsEnabled = false;
                    IsCameraSettingsEnabled = false;
                    IsLoading = true;
                    CameraConnStatus = string.Format("Not connected to Vibe Camera.\nPlease connect the USB cable.");
                    CameraConnStatusBar = string.Format("Camera not connected");
                    // The brush is built and assigned on the UI thread, since an unfrozen WPF
                    // brush belongs to the thread that creates it; the string properties are set
                    // straight from this thread.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        GridColor = (Brush)converter.ConvertFromString("#BB4512");
                    });
                    CamStateChangedEvent?.Invoke(this, false);
                    notyet = true;
                }
                // The non-short-circuit & calls IsConnected even when notyet is already false.
                if (CppNative.IsConnected() == 1 & notyet)  // Connected 
                {
                    System.Threading.Thread.Sleep(200);
                    if (CppNative.FeedStarted() == 1)   // Started Feed
                    {
                        notyet = false;
                        IsShowAnalyticsEnabled = true;
                        IsCameraSettingsEnabled = true;
                        IsLoading = false;
                        CameraConnStatus = string.Format("Connected and Ready");
                        CameraConnStatusBar = DeviceName;
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            GridColor = (Brush)converter.ConvertFromString("#64335AFB");
                        });
                        CamStateChangedEvent?.Invoke(this, true);
                    }
                    else
                    {
                        CameraConnStatus = string.Format("Please wait while device initializes");
                        CameraConnStatusBar = string.Format("BravaFen loading");
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            GridColor = (Brush)converter.ConvertFromString("#64335AFB");
                        });
                    }
                }
                System.Threading.Thread.Sleep(800);
            }
        }

        private void SocketConnectedDelegate(object sender, EventArgs e)
        {
            //Notify socket status every minutes
            GetSocketStatusEvent?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region PUBLIC_PROPERTIES

        public string DeviceName
        {
            get { return _deviceName; }
            set
            {
                _deviceName = value;
                OnPropertyChanged("DeviceName");
            }
        }

        /// <summary>
        /// Each of the three status setters raises InitializedEvent before PropertyChanged, so one
        /// full status update raises it three times.
        /// </summary>
        public string CameraConnStatus
        {
            get { return _cameraConnStatus; }
            set
            {
                _cameraConnStatus = value;
                RaiseInitializedEvent();
                OnPropertyChanged("CameraConnStatus");
            }
        }

        public string CameraConnStatusBar
        {
            get { return _cameraConnStatusBar; }
            set
            {
                _cameraConnStatusBar = value;
                RaiseInitializedEvent();
                OnPropertyChanged("CameraConnStatusBar");
            }
        }

        public Brush GridColor
        {
            get { return _gridcolor; }
            set
            {
                _gridcolor = value;
                RaiseInitializedEvent();
                OnPropertyChanged("GridColor");
            }
        }

        private bool _isSocketReady;
        public bool IsSocketReady
        {
            get { return _isSocketReady; }
            set
            {
                _isSocketReady = value;
                // The text is built only when IsSocketReady is set, from camConnected as it is at
                // that moment. For example, a ready socket with camConnected still false gives
                // "Device Offline", and it stays that way until IsSocketReady is set again.
                ServerLinkStatus = "Device " + ((_isSocketReady && camConnected) ? "Online" : "Offline");
            }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }

        public string ServerLinkStatus
        {
            get { return _serverLinkStatus; }
            set
            {
                _serverLinkStatus = value;
                OnPropertyChanged("ServerLinkStatus");
            }
        }

        private void RaiseInitializedEvent()
        {
            // Carries camConnected, the last CamHelper answer recorded by CameraConnectedDelegate,
            // not the native state.
            InitializedEvent?.Invoke(this, camConnected);
        }
        #endregion

        #region BUTTON_COMMANDS

        public bool IsShowAnalyticsEnabled
        {
            get { return _isShowAnalyticsEnabled; }
            set
            {
                _isShowAnalyticsEnabled = value;
                OnPropertyChanged("IsShowAnalyticsEnabled");
            }
        }

        public bool IsCameraSettingsEnabled
        {
            get { return _isCameraSettingsEnabled; }
            set
            {
                _isCameraSettingsEnabled = value;
                OnPropertyChanged("IsCameraSettingsEnabled");
            }
        }

        private bool _isPeopleCountEnabled;
        public bool IsPeopleCountEnabled
        {
            get { return _isPeopleCountEnabled; }
            set
            {
                _isPeopleCountEnabled = value;
                OnPropertyChanged("IsPeopleCountEnabled");
            }
        }

        private bool _isHandGestureEnabled;
        public bool IsHandGestureEnabled
        {
            get { return _isHandGestureEnabled; }
            set
            {
                _isHandGestureEnabled = value;
                OnPropertyChanged("IsHandGestureEnabled");
            }
        }

        public System.Windows.Input.ICommand PeopleCntCommand
        {
            // Each read builds a new RelayCommand with no can-execute test, so the buttons are
            // gated only by the Is...Enabled properties bound in the view.
            get { return new RelayCommand(OnPeopleCountCmd); }
        }

        public System.Windows.Input.ICommand HandGestureCommand
        {
            get { return new RelayCommand(OnHandGestureCmd); }
        }

        public System.Windows.Input.ICommand CameraSettingsCommand
        {
            get { return new RelayCommand(OpenCameraSettings); }
        }

        public System.Windows.Input.ICommand ShowAnalyticsCommand
        {
            get { return new RelayCommand(OnShowAnalytics); }
        }

        public System.Windows.Input.ICommand AutostartSettingsCommand
        {
            get { return new RelayCommand(OpenAutostartSettings); }
        }

        #endregion

        #region BUTTON_COMMAND_EVENTS

        private void OnPeopleCountCmd(object obj)
        {
            Console.WriteLine("OnPeopleCountCmd enabled:" + IsPeopleCountEnabled);

            // Sends the current checkbox state, so the bound IsPeopleCountEnabled must already be
            // updated when the command runs.
            OnPeopleCountEvent?.Invoke(this, IsPeopleCountEnabled);
        }

        private void OnHandGestureCmd(object obj)
        {
            Console.WriteLine("OnHandleGestureCmd enabled:" + IsHandGestureEnabled);

            OnHandGestureEvent?.Invoke(this, IsHandGestureEnabled);
        }

        private void OnShowAnalytics(object obj)
        {
            OnShowAnalyticsEvent?.Invoke(this, null);
        }

        private void OpenCameraSettings(object obj)
        {
            OpenCameraSettingEvent?.Invoke(this, null);
        }

        private void OpenAutostartSettings(object obj)
        {
            OpenAutostartSettingsEvent?.Invoke(this, null);
        }

        #endregion

        /// <summary>
        /// Any state other than PROGRESS turns the buttons back on and clears loading. The PROGRESS
        /// path blocks the calling thread for 3 seconds before loading is set.
        /// </summary>
        internal void SensingStateChanged(SensingStatusEventArgs e)
        {
            if (e.State == SENSING_STATE.PROGRESS)
            {
                IsShowAnalyticsEnabled = false;
                IsCameraSettingsEnabled = false;

                //wait for sometimes(time required to shutdown apps running inside sensai module) 
                // so that user doesnt click show analytics while sensei is opening as it affects camera stream 
                System.Threading.Thread.Sleep(3000);
                IsLoading = true;
            }
            else
            {
                IsShowAnalyticsEnabled = true;
                IsCameraSettingsEnabled = true;
                IsLoading = false;
            }
        }

        internal void SocketStateChanged(bool socketReady)
        {
            IsSocketReady = socketReady;

            // Show analytics follows the socket state, so a socket drop disables it even while the
            // camera feed is ready.
            IsShowAnalyticsEnabled = socketReady;
        }

        internal void SetDeviceName(string deviceName)
        {
            // Falls back to the registry name for null or empty input, then writes the result
            // back. For example, "" keeps the stored name, and "Lobby" replaces it in the
            // registry.
            this.DeviceName = !string.IsNullOrEmpty(deviceName) ? deviceName : RegistryHelper.DeviceName;
            RegistryHelper.DeviceName = DeviceName;
        }
    }
}
