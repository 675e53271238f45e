// Stand-in for WPFMediaKit (no registry serves it): a renderer stand-in that lets the camera window and the recorder run; it shows no video.
using System.Windows;

namespace WPFMediaKit.DirectShow.Controls
{
    public class VideoCaptureElement : FrameworkElement
    {
        public bool IsPlaying { get; private set; }

        public void Play()
        {
            IsPlaying = true;
        }
    }
}
