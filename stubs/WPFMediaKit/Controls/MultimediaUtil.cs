// Stand-in for WPFMediaKit (no registry serves it): a renderer stand-in that lets the camera window and the recorder run; it shows no video.
using System.Collections.Generic;
using DirectShowLib;

namespace WPFMediaKit.DirectShow.Controls
{
    public static class MultimediaUtil
    {
        public static DsDevice[] VideoInputDevices
        {
            get { return DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice); }
        }

        /// <summary>
        /// The stand-in reads no capture formats, so it lists none.
        /// </summary>
        public static IEnumerable<Resolution> GetAllAvailableResolution(DsDevice device)
        {
            return new List<Resolution>();
        }
    }
}
