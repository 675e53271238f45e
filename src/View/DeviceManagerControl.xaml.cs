using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace TELVAREN.BravaFen.Runner.View
{
    /// <summary>
    /// Interaction logic for DeviceManagerControl.xaml
    /// </summary>
    public partial class DeviceManagerControl
    {
        /// <summary>
        /// The named mutex is created already owned and held in a static field, so it stays alive
        /// and held for the life of the process.
        /// </summary>
        private static Mutex mutex = new Mutex(true, "{8F6F0AC4-B9A1-45fd-A8CF-72F04E6BDE8F}");

        public DeviceManagerControl()
        {
            InitializeComponent();

            // start fetching frames a little later; a grabber that cannot be built or started is
            // reported here rather than lost in the task
            Task.Delay(200).ContinueWith(_ =>
            {
                try
                {
                    ExclusiveFrameGrabber.Instance.Start();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Frame grabber not started: " + ex.Message);
                }
            });
       }
    }
}
