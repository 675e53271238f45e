using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Threading;

using TELVAREN.BravaFen.Runner.ViewModel;
using TELVAREN.BravaFen.Runner;
using TELVAREN.BravaFen.Runner.View;
using RestSharp;
using log4net;
using TELVAREN.BravaFen.Runner.Utils;
using TELVAREN.BravaFen.Runner.Service;

namespace TELVAREN.BravaFen.Runner
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Created with initial ownership requested; the constructor then also waits on it with a
        /// zero timeout.
        /// </summary>
        private static readonly Mutex Mutex = new Mutex(true, "BravaFen");

        public App()
        {
            bool runningInstanceFound = false;

            // A process already named BravaFen also counts as a running instance, independent of the
            // mutex.
            if (System.Diagnostics.Process.GetProcessesByName("BravaFen").Length != 0)
            {
                runningInstanceFound = true;
            }

            // A non-short-circuit OR, so WaitOne always runs even when another process was already
            // found.
            if (!Mutex.WaitOne(TimeSpan.Zero, true) | runningInstanceFound)
            {
                System.Windows.Forms.MessageBox.Show("Only one instance of the program can run at a time");
                Application.Current.Shutdown();
                return;
            }

            // The app exits once the last window closes.
            ShutdownMode = ShutdownMode.OnLastWindowClose;
        }

       
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Set auto start if first run detected
            SetAutoStartOnFirstRun();
        }

        private void SetAutoStartOnFirstRun()
        {
            if(RegistryHelper.IsFirstRun())
            {
                RegistryHelper.isAutoStartEnabled = true;
            }
        }

        /// <summary>
        /// Flags are cleared first so background camera and status loops stop before helper
        /// processes are killed and native capture is stopped.
        /// </summary>
        private void Application_Shutdown(object sender, ExitEventArgs e)
        {
            ExclusiveFrameGrabber.Instance.checkCameraConnection = false;
            DeviceManagerViewModel._checkLiveStatus = false;
            ProcessExtensions.KillApp("bravaFen_cpu.exe");
            ProcessExtensions.KillApp("people_detection_app.exe");
            CppNative.Stop();
            ProcessExtensions.KillApp("TELVAREN.BravaFen.Runner.exe");
        }

    }
}
