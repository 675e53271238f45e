// Stand-in for WPFMediaKit (no registry serves it): a renderer stand-in that lets the camera window and the recorder run; it shows no video.
using System;

namespace WPFMediaKit.DirectShow.MediaPlayers
{
    public class VideoSampleArgs : EventArgs
    {
    }
}
