// Stand-in for WPFMediaKit (no registry serves it): a renderer stand-in that lets the camera window and the recorder run; it shows no video.
using System;
using System.Threading;
using System.Windows.Threading;
using DirectShowLib;

namespace WPFMediaKit.DirectShow.MediaPlayers
{
    /// <summary>
    /// Runs its own dispatcher thread like a capture graph would; Play and Stop only change the
    /// state, and no sample is ever raised.
    /// </summary>
    public class VideoCapturePlayer : IDisposable
    {
        public Dispatcher Dispatcher { get; private set; }
        public string FileName { get; set; }
        public DsDevice VideoCaptureDevice { get; set; }
        public int DesiredWidth { get; set; }
        public int DesiredHeight { get; set; }
        public int FPS { get; set; }
        public bool UseYuv { get; set; }
        public bool IsPlaying { get; private set; }

        public event EventHandler<VideoSampleArgs> NewVideoSample;

        public void EnsureThread(ApartmentState apartmentState)
        {
            if (Dispatcher != null)
            {
                return;
            }
            using (ManualResetEventSlim started = new ManualResetEventSlim())
            {
                Thread thread = new Thread(() =>
                {
                    Dispatcher = Dispatcher.CurrentDispatcher;
                    started.Set();
                    Dispatcher.Run();
                });
                thread.SetApartmentState(apartmentState);
                thread.IsBackground = true;
                thread.Start();
                started.Wait();
            }
        }

        public void Play()
        {
            IsPlaying = true;
        }

        public void Stop()
        {
            IsPlaying = false;
        }

        public void Dispose()
        {
            Stop();
            if (Dispatcher != null)
            {
                Dispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
            }
        }
    }
}
