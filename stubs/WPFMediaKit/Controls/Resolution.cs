// Stand-in for WPFMediaKit (no registry serves it): a renderer stand-in that lets the camera window and the recorder run; it shows no video.
namespace WPFMediaKit.DirectShow.Controls
{
    public struct Resolution
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
