/*
 * Main window of the runner. It ends helper processes left running, builds the view model and a
 * DeviceManager, and acts as the switchboard between them. User actions raised as view model
 * events become DeviceManager calls (feature toggles, socket start, camera state), or open other
 * windows and browser pages. DeviceManager events are fed back into view model methods. A tray
 * icon stands in for the window while it is minimized, and closing the window minimizes it
 * instead, so the process ends through the tray Exit item, the view model's cancel event, or a
 * close message on the named pipe.
 */
using TELVAREN.BravaFen.Runner.Service;
using TELVAREN.BravaFen.Runner.Utils;
using TELVAREN.BravaFen.Runner.ViewModel;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TELVAREN.BravaFen.Runner.View
{
    /// <summary>
    /// Interaction logic for BravaFenWindow.xaml
    /// </summary>
    public partial class BravaFenWindow : Window
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger
                    (typeof(BravaFenWindow));

        private BackgroundWorker devMgrInitWorker = new BackgroundWorker();
        private BravaFenViewModel BravaFenViewModel;
        private H.NotifyIcon.TaskbarIcon tbi;
        private DeviceManager _deviceManager;
        private UpdaterDlUtil updaterDlUtil;
        /// <summary>
        /// Tray context menu, built on first right-click and reused after that.
        /// </summary>
        private ContextMenu menu;
        /// <summary>
        /// Holds the open camera settings window so at most one exists at a time; it is reset to
        /// null when that window closes.
        /// </summary>
        private CameraSettingsWindow SettingsWindow;

        public BravaFenWindow()
        {
            // These helper executables are ended by name before the view model or device manager
            // is created, so nothing from an earlier run is still attached when they start.
            ProcessExtensions.KillApp("bravaFen_cpu.exe");
            ProcessExtensions.KillApp("people_detection_app.exe");
            ProcessExtensions.KillApp("heartbeat.exe");
            BravaFenViewModel = new BravaFenViewModel();
            BravaFenViewModel.LoadingEvt += BravaFenViewModel_LoadingEvt;
            BravaFenViewModel.RegisteredDeviceEvent += BravaFenViewModel_RegisteredDeviceEvt;
            BravaFenViewModel.CancelEvent += BravaFenViewModel_CancelEvt;
            BravaFenViewModel.DeviceManagerInitializedEvent += BravaFenViewModel_DeviceManagerInitializedEvent;
            BravaFenViewModel.OpenCamSettingsEvent += BravaFenViewModel_OpenCamSettingsEvent;
            BravaFenViewModel.OnShowAnalyticsEvent += BravaFenViewModel_OnShowAnalyticsEvent;
            BravaFenViewModel.OpenAutoStartSettingsEvent += BravaFenViewModel_OpenAutoStartSettingsEvent;
            BravaFenViewModel.StartAnalysisEvent += BravaFenViewModel_StartAnalysisEvent;
            BravaFenViewModel.SwitchBackEvent += BravaFenViewModel_SwitchBackEvent;
            BravaFenViewModel.OnHelpCommandEvt += BravaFenViewModel_OnHelpCmdEvt;
            BravaFenViewModel.CamStateChangedEvent += BravaFenViewModel_CamStateChangedEvent;
            BravaFenViewModel.OnPeopleCountEvent += BravaFenViewModel_OnPeopleCountEvent;
            BravaFenViewModel.OnHandGestureEvent += BravaFenViewModel_OnHandGestureEvent;
            BravaFenViewModel.OnGetSocketStatusEvent += BravaFenViewModel_OnGetSocketStatusEvent;
            // DataContext is assigned before InitializeComponent, so the XAML bindings resolve
            // against this view model as soon as they are created.
            DataContext = BravaFenViewModel;
            InitializeComponent();

            FontFamily = Application.Current.Resources["Poppins"] as FontFamily;

            tbi = new H.NotifyIcon.TaskbarIcon();
            // The pack URI is built from the executing assembly's name, so the icon is loaded from
            // this assembly's embedded resources; the stream is disposed once the Icon has been
            // constructed from it.
            var iconResource = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/" +
            System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ";component/" + "Icon/BravaFen24x24.ico"));
            using (iconResource.Stream)
            {
                tbi.Icon = new System.Drawing.Icon(iconResource.Stream);
            }
            // The tray icon is created in code rather than declared in XAML, so ForceCreate is
            // called to make it exist right away.
            tbi.ForceCreate(false);
            tbi.TrayMouseDoubleClick += Tbi_TrayMouseDoubleClick;
            // A single left click goes through this command and a double click through the event
            // above, and both end in HandleTrayClick.
            RelayCommand relayCommand = new RelayCommand(obj => TrayClicked(obj));
            tbi.LeftClickCommand = relayCommand;
            tbi.TrayRightMouseUp += Tbi_TrayRightMouseUp;
            _deviceManager = new DeviceManager();
            // The handlers are subscribed before Initialise, so events raised during
            // initialisation already reach the view model.
            _deviceManager.serverRegisteredEvt += _deviceManager_serverRegisteredEvt;
            _deviceManager.onGetDeviceRequest += _deviceManager_onGetDeviceRequest;
            _deviceManager.socketStatusChangedEvt += _deviceManager_socketStatusChangedEvt;
            _deviceManager.Initialise();
            // If the updater cannot be constructed, the error is written to the console and
            // startup continues with updaterDlUtil left null.
            try
            {
                updaterDlUtil = new UpdaterDlUtil();
                // The flag is true when the downloader process starts and false when it stops; it
                // is only logged here.
                updaterDlUtil.ProcStarted += ((s, e) =>
                {
                    if (e)
                    {
                        Console.WriteLine("downloader started");
                    }
                    else
                    {
                        Console.WriteLine("downloader stopped");
                    }
                });
            }
            catch (Exception uae)
            {
                Console.WriteLine("Will not update until started from intellispace shortcut ");

                Console.WriteLine(uae.Message);
                Console.WriteLine(uae.StackTrace);
            }
           
            // The pipe client is created and subscribed here; its messages drive the shutdown path
            // below.
            NamedPipeClient pipeClient = new NamedPipeClient();
            pipeClient.PipeMessageReceived += ((obj, args) => {
                // The message may arrive off the UI thread, so the handling is marshalled
                // synchronously onto the window's dispatcher.
                Dispatcher.Invoke(() => {
                    // The sender carries the message as a boxed int, and the unboxing cast throws
                    // if it carries anything else.
                    int message = (int)obj;
                    if (message == (int)NamedPipeClient.PIPE_MESSAGES.CLOSE_PROCESS)
                    {
                        // The status-checking flags are cleared and native capture is stopped
                        // before any process is killed, so those loops and the capture end first.
                        ExclusiveFrameGrabber.Instance.checkCameraConnection = false;
                        DeviceManagerViewModel._checkLiveStatus = false;
                        CppNative.Stop();
                        ProcessExtensions.KillApp("bravaFen_cpu.exe");
                        ProcessExtensions.KillApp("meetEQ_cpu.exe");
                        ProcessExtensions.KillApp("TELVAREN.MeetEQ.Runner.exe");
                        ProcessExtensions.KillApp("TELVAREN.BravaFen.Runner.exe");
                    }
                });
            });
        }

        private void DevMgrInitWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BravaFenViewModel = new BravaFenViewModel();
            BravaFenViewModel.LoadingEvt += BravaFenViewModel_LoadingEvt;
            BravaFenViewModel.RegisteredDeviceEvent += BravaFenViewModel_RegisteredDeviceEvt;
            BravaFenViewModel.CancelEvent += BravaFenViewModel_CancelEvt;
            BravaFenViewModel.DeviceManagerInitializedEvent += BravaFenViewModel_DeviceManagerInitializedEvent;
            BravaFenViewModel.OpenCamSettingsEvent += BravaFenViewModel_OpenCamSettingsEvent;
            BravaFenViewModel.OnShowAnalyticsEvent += BravaFenViewModel_OnShowAnalyticsEvent;
            BravaFenViewModel.OpenAutoStartSettingsEvent += BravaFenViewModel_OpenAutoStartSettingsEvent;
            BravaFenViewModel.StartAnalysisEvent += BravaFenViewModel_StartAnalysisEvent;
            BravaFenViewModel.SwitchBackEvent += BravaFenViewModel_SwitchBackEvent;
            BravaFenViewModel.OnHelpCommandEvt += BravaFenViewModel_OnHelpCmdEvt;
            BravaFenViewModel.CamStateChangedEvent += BravaFenViewModel_CamStateChangedEvent;
            BravaFenViewModel.OnPeopleCountEvent += BravaFenViewModel_OnPeopleCountEvent;
            BravaFenViewModel.OnHandGestureEvent += BravaFenViewModel_OnHandGestureEvent;
            BravaFenViewModel.OnGetSocketStatusEvent += BravaFenViewModel_OnGetSocketStatusEvent;

            _deviceManager = new DeviceManager();
            _deviceManager.serverRegisteredEvt += _deviceManager_serverRegisteredEvt;
            _deviceManager.onGetDeviceRequest += _deviceManager_onGetDeviceRequest;
            _deviceManager.socketStatusChangedEvt += _deviceManager_socketStatusChangedEvt;
            _deviceManager.Initialise();
        }

        private void Tbi_TrayRightMouseUp(object sender, RoutedEventArgs e)
        {
            // The cached menu is reassigned on each right-button release, so the tray always shows
            // the same instance.
            tbi.ContextMenu = GetContextMenu();
        }


        private ContextMenu GetContextMenu()
        {
            if (menu == null)
            {
                menu = new ContextMenu();

                MenuItem itemExit = new MenuItem();
                itemExit.Header = "Exit";
                itemExit.Click += ((s, ex) =>
                {
                    // Exit shuts down the whole application instead of closing the window, because
                    // OnClosing cancels a plain close.
                    Application.Current.Shutdown();
                });
                menu.Items.Add(itemExit);
            }
            return menu;
        }

        private void BravaFenViewModel_OnGetSocketStatusEvent(object sender, EventArgs e)
        {
            // Pull path: the view model asks for the socket state and gets the DeviceManager's
            // current value, while the handler below pushes changes as they happen.
            if (BravaFenViewModel != null)
            {
                BravaFenViewModel.SocketStateChanged(_deviceManager.IsSocketConnected());
            }
        }

        private void _deviceManager_socketStatusChangedEvt(object sender, bool e)
        {
            if (BravaFenViewModel != null)
            {
                BravaFenViewModel.SocketStateChanged(e);
            }
        }

        private void _deviceManager_serverRegisteredEvt(object sender, bool e)
        {
            if (BravaFenViewModel != null)
            {
                BravaFenViewModel.OnServerRegisteredEvent(e);
            }
        }

        private void _deviceManager_onGetDeviceRequest(object sender, EventArgs e)
        {
            if (BravaFenViewModel != null)
            {
                BravaFenViewModel.OnGetDeviceRequest(e);
            }
        }

        private void BravaFenViewModel_OnHandGestureEvent(object sender, bool start)
        {
            Console.WriteLine("BravaFenViewModel_OnHandGestureEvent start:" + start.ToString());
            // The flag passes straight through, so true turns the hand gesture feature on and
            // false turns it off.
            _deviceManager.Enable(MLFEAT_TYPE.HAND_GESTURE, start);
        }

        private void BravaFenViewModel_OnPeopleCountEvent(object sender, bool start)
        {
            Console.WriteLine("BravaFenViewModel_OnPeopleCountEvent start:" + start.ToString());
            // Same pattern as hand gestures, for the people count feature.
            _deviceManager.Enable(MLFEAT_TYPE.PEOPLE_COUNT, start);
        }

        private void BravaFenViewModel_CancelEvt(object sender, bool e)
        {
            // Cancel shuts the application down, so the Exit handler in App stops the helper
            // programs and the native capture.
            Application.Current.Shutdown();
        }

        private void BravaFenViewModel_DeviceManagerInitializedEvent(object sender, bool e)
        {
        }

        private void HandleTrayClick()
        {
            System.Console.WriteLine("Tray icon clicked");
            // Acts as a toggle: a Normal window is minimized, and a Minimized or Maximized one is
            // restored to Normal and brought forward.
            if (WindowState == WindowState.Normal)
            {
                WindowState = WindowState.Minimized;
            }
            else
            {
                WindowState = WindowState.Normal;
                Activate();
                // Setting Topmost to true and then back to false lifts the window above the others
                // without leaving it pinned on top.
                Topmost = true;
                Topmost = false;
                Focus();
            }

        }
        private void TrayClicked(object obj)
        {
            HandleTrayClick();
        }

        private void Tbi_TrayMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            HandleTrayClick();
        }

        private void BravaFenViewModel_StartAnalysisEvent(object sender, EventArgs e)
        {
            Console.WriteLine("Start analytics event");
            // All features are switched on in one call, unlike the per-feature toggles above.
            _deviceManager.EnableAll();
        }

        private void BravaFenViewModel_OpenAutoStartSettingsEvent(object sender, EventArgs e)
        {
            Cyviren.View.ViveSettingsView viveSettings = new Cyviren.View.ViveSettingsView();
            // ShowDialog is modal, so this handler does not return until the settings dialog is
            // closed.
            viveSettings.ShowDialog();
        }

        private void BravaFenViewModel_OnShowAnalyticsEvent(object sender, EventArgs evt)
        {
            Console.WriteLine("Open analytics page");
            // Opens the analytics page in an external browser, with the usingChrome flag set.
            NetworkHelper.OpenExternalBrowser(UrlUtils.BravaFenAnalyticsUrl, usingChrome: true);
        }

        private void BravaFenViewModel_OpenCamSettingsEvent(object sender, EventArgs evt)
        {
            Console.WriteLine("Open Cam settings");
            // A second request while the window is open does nothing; it neither creates another
            // window nor refocuses the open one.
            if (SettingsWindow == null)
            {
                SettingsWindow = new CameraSettingsWindow();
                SettingsWindow.Show();
                SettingsWindow.Topmost = true;
                SettingsWindow.Topmost = false;
                SettingsWindow.Activate();
                SettingsWindow.Focus();
                // Clearing the field when the window closes lets the next request create a fresh
                // window.
                SettingsWindow.Closed += ((s, e) =>
                {
                    SettingsWindow = null;
                });
            }
        }


        private void BravaFenViewModel_SwitchBackEvent(object sender, EventArgs e)
        {
            BravaFenViewModel.SwitchToUIPage(APP_VIEW.PAGE_DEVICE_MGR);
        }

        private void BravaFenViewModel_RegisteredDeviceEvt(object sender, RegDeviceData e)
        {
            Console.WriteLine("BravaFen logged in Event");
            // A registered device starts the socket connection with its token and id, and a failed
            // registration only shows an error box.
            if (e.IsRegistered) //  user already registered
            {
                // The null check guards the socket start, since the device manager is reassigned
                // elsewhere.
                if (_deviceManager != null)
                {
                    _deviceManager.StartSocketConnection(e.DeviceToken, e.DeviceId);
                }
            }
            else
            {
                System.Windows.MessageBox.Show("Device registration failed",
                              "Registration Error",
                              MessageBoxButton.OK,
                              MessageBoxImage.Error);
            }
        }

        private void BravaFenViewModel_LoadingEvt(object sender, bool e)
        {
            Console.WriteLine("BravaFen Loading Event");
        }

        private void BravaFenViewModel_CamStateChangedEvent(object sender, bool e)
        {
            if (_deviceManager != null)
            {
                // Passes the camera on or off state through to the device manager.
                _deviceManager.SendCameraState(e);
            }
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            System.Console.WriteLine("Window_StateChanged");
            // Minimized hides the taskbar button and shows the tray icon, and Normal reverses
            // both; Maximized changes neither, so the taskbar button stays as it was.
            if (WindowState == System.Windows.WindowState.Minimized)
            {
                ShowInTaskbar = false;
                tbi.Visibility = Visibility.Visible;

            }
            else
            {
                if (WindowState == System.Windows.WindowState.Normal)
                {
                    tbi.Visibility = Visibility.Collapsed;
                    ShowInTaskbar = true;
                }
            }

        }
        private void BravaFenViewModel_OnHelpCmdEvt(object sender, EventArgs e)
        {
            Console.WriteLine("BravaFenViewModel_OnHelpCmdEvt");
            // Opens the help page in an external browser, with the same usingChrome flag as the
            // analytics page.
            NetworkHelper.OpenExternalBrowser(UrlUtils.HelpUrl, usingChrome: true);
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            System.Console.WriteLine("OnCLosing do not close");
            // The close is always cancelled and the window is minimized, which through
            // Window_StateChanged moves it into the tray.
            e.Cancel = true; // Cancel the window closing event
            WindowState = WindowState.Minimized;
        }
    }
}
