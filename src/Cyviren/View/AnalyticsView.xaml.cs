using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TELVAREN.BravaFen.Runner.Utils;
using TELVAREN.BravaFen.Runner.Cyviren.ViewModel;
using Microsoft.Win32;
using System.Windows.Media.Animation;
using log4net;
using log4net.Core;
using TELVAREN.BravaFen.Runner.View;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Threading;
using System.Diagnostics.Eventing.Reader;
using TELVAREN.BravaFen.Runner.Service;

namespace TELVAREN.BravaFen.Runner.Cyviren.View
{
    /// <summary>
    /// Interaction logic for AnalyticsView.xaml
    /// </summary>
    public partial class AnalyticsView : UserControl
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(AnalyticsView));

        AnalyticsViewModel _analyticsVM;
        DeviceManager _deviceManager;

        /// <summary>
        /// Event handlers are wired before DataContext and InitializeComponent, so events raised
        /// during binding reach this view.
        /// </summary>
        public AnalyticsView()
        {
            _analyticsVM = new AnalyticsViewModel();
            _analyticsVM.RegisteredDeviceEvent += AnalyticsViewModel_RegisteredDeviceEvt;
            _analyticsVM.CancelEvent += AnalyticsViewModel_CancelEvt;
            _analyticsVM.DeviceManagerInitializedEvent += AnalyticsViewModel_DeviceManagerInitializedEvent;

            _analyticsVM.OnShowAnalyticsEvent += AnalyticsViewModel_OnShowAnalyticsEvent;
            _analyticsVM.StartAnalysisEvent += AnalyticsViewModel_StartAnalysisEvent;
            _analyticsVM.SwitchBackEvent += AnalyticsViewModel_SwitchBackEvent;
            _analyticsVM.OnHelpCommandEvt += AnalyticsViewModel_OnHelpCmdEvt;
            _analyticsVM.CamStateChangedEvent += AnalyticsViewModel_CamStateChangedEvent;
            _analyticsVM.OnGetSocketStatusEvent += AnalyticsViewModel_OnGetSocketStatusEvent;
            DataContext = _analyticsVM;
            FontFamily = Application.Current.Resources["Poppins"] as FontFamily;
            InitializeComponent();
            var iconStream = Application.GetResourceStream(new Uri("pack://application:,,,/TELVAREN.BravaFen.Runner;component/Icon/BravaFen24x24.ico")).Stream;
            iconStream.Dispose();

            _deviceManager = new DeviceManager();
            _deviceManager.serverRegisteredEvt += _deviceManager_serverRegisteredEvt;
            _deviceManager.onGetDeviceRequest += _deviceManager_onGetDeviceRequest;
            _deviceManager.socketStatusChangedEvt += _deviceManager_socketStatusChangedEvt;
            // Initialise runs last, after all three device-manager events are subscribed, so no
            // early notification is missed.
            this._deviceManager.Initialise();
            
        }

        /// <summary>
        /// Only a successful registration opens the socket, using the token and id the registration
        /// returned; a failure shows a dialog and nothing else.
        /// </summary>
        private void AnalyticsViewModel_RegisteredDeviceEvt(object sender, RegDeviceData e)
        {
            Console.WriteLine("BravaFen logged in Event");
            if (e.IsRegistered)
            {
                if (_deviceManager != null)
                {
                    _deviceManager.StartSocketConnection(e.DeviceToken, e.DeviceId);
                }
            }
            else
            {
                // Device registration failed
                MessageBox.Show("Device registration failed", "Registration Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void AnalyticsViewModel_CancelEvt(object sender, bool e)
        {
            // Shuts the application down, so the Exit handler in App stops the helper programs
            // and the native capture.
            Application.Current.Shutdown();
        }

        private void AnalyticsViewModel_DeviceManagerInitializedEvent(object sender, bool e)
        {
        }

        private void AnalyticsViewModel_OnShowAnalyticsEvent(object sender, EventArgs evt)
        {
            Console.WriteLine("Open analytics page");
            NetworkHelper.OpenExternalBrowser(UrlUtils.BravaFenAnalyticsUrl, true);
        }

        private void AnalyticsViewModel_StartAnalysisEvent(object sender, EventArgs e)
        {
            Console.WriteLine("Start analytics event");
            _deviceManager.EnableAll();
        }

        private void AnalyticsViewModel_SwitchBackEvent(object sender, EventArgs e)
        {
            _analyticsVM.SwitchToUIPage(APP_VIEW.PAGE_DEVICE_MGR);
        }

        private void AnalyticsViewModel_OnHelpCmdEvt(object sender, EventArgs e)
        {
            Console.WriteLine("BravaFenViewModel_OnHelpCmdEvt");
            NetworkHelper.OpenExternalBrowser(UrlUtils.HelpUrl, true);
        }

        private void AnalyticsViewModel_CamStateChangedEvent(object sender, bool e)
        {
            if(_deviceManager != null)
            {
                _deviceManager.SendCameraState(e);
            }
        }

        /// <summary>
        /// Neither this nor the hand-gesture handler below is subscribed in the constructor.
        /// </summary>
        private void AnalyticsViewModel_OnPeopleCountEvent(object sender, bool start)
        {
            Console.WriteLine("BravaFenViewModel_OnHandGestureEvent start:" + start.ToString());
            _deviceManager.Enable(MLFEAT_TYPE.PEOPLE_COUNT, start);
        }

        private void AnalyticsViewModel_OnHandGestureEvent(object sender, bool start)
        {
            Console.WriteLine("BravaFenViewModel_OnHandGestureEvent start:" + start.ToString());
            _deviceManager.Enable(MLFEAT_TYPE.HAND_GESTURE, start);
        }

        /// <summary>
        /// Answers a status query by pulling the current socket state from the device manager,
        /// while the handler below pushes changes as they happen.
        /// </summary>
        private void AnalyticsViewModel_OnGetSocketStatusEvent(object sender, EventArgs e)
        {
            if(_analyticsVM != null)
            {
                _analyticsVM.SocketStateChanged(_deviceManager.IsSocketConnected());
            }
        }

        private void _deviceManager_socketStatusChangedEvt(object sender, bool e)
        {
            if(_analyticsVM != null)
            {
                _analyticsVM.SocketStateChanged(e);
            }
        }

        private void _deviceManager_serverRegisteredEvt(object sender, bool e)
        {
            if(_analyticsVM != null)
            {
                _analyticsVM.OnServerRegisteredEvent(e);
            }
        }

        private void _deviceManager_onGetDeviceRequest(object sender, EventArgs e)
        {
            if(_analyticsVM != null)
            {
                _analyticsVM.OnGetDeviceRequest(e);
            }
        }
    }
}
