// Stand-in for SharpDX.MediaFoundation (no registry serves it): the video capture devices' symbolic links, from Windows' own device list.
using System;
using System.Collections.Generic;
using Windows.Devices.Enumeration;

namespace SharpDX.MediaFoundation
{
    public static class MediaFactory
    {
        /// <summary>
        /// The video capture devices in the system's order; their WinRT ids are the symbolic links.
        /// Other source types list nothing.
        /// </summary>
        public static Activate[] EnumDeviceSources(MediaAttributes attributes)
        {
            List<Activate> sources = new List<Activate>();
            if (attributes.Get(CaptureDeviceAttributeKeys.SourceType) == CaptureDeviceAttributeKeys.SourceTypeVideoCapture.Guid)
            {
                foreach (DeviceInformation device in DeviceInformation.FindAllAsync(DeviceClass.VideoCapture).AsTask().GetAwaiter().GetResult())
                {
                    Activate source = new Activate();
                    source.Set(CaptureDeviceAttributeKeys.SourceTypeVidcapSymbolicLink.Guid, device.Id);
                    sources.Add(source);
                }
            }
            return sources.ToArray();
        }
    }
}
