/*
 * A topmost WPF settings window that binds to a new ViveSettingsViewModel and closes itself once
 * the native side reports no connection. A background thread calls CppNative.IsConnected every two
 * seconds and runs Close on the UI thread through the Dispatcher. The Closing handler clears the
 * flags that end that loop.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TELVAREN.BravaFen.Runner.Cyviren.ViewModel;


namespace TELVAREN.BravaFen.Runner.Cyviren.View
{
    /// <summary>
    /// Interaction logic for ViveSettingsView.xaml
    /// </summary>
    public partial class ViveSettingsView : Window
    {
        public ViveSettingsView()
        {
            InitializeComponent();
            var vm = new ViveSettingsViewModel();
            this.DataContext = vm;

            Topmost = true;
            _checkLiveStatus = true;
            System.Threading.Thread statusThread = new System.Threading.Thread(new System.Threading.ThreadStart(ConnectionStatus));
            statusThread.Start();
        }
        void ConnectionStatus()
        {
            while (_checkLiveStatus)
            {
                if(CppNative.IsConnected() == 0)
                {
                    Dispatcher.Invoke(new Action(() => {
                        Close();
                    }));
                }
                // The flag is checked again only after this sleep, so the thread can run for up to
                // two more seconds after the window closes.
                System.Threading.Thread.Sleep(2000);
            }
        }
        public static bool isSettingsWindowOpen = true;
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            isSettingsWindowOpen = false;
            _checkLiveStatus = false;
        }
        bool _checkLiveStatus = true;
    }
}
