using System.Linq;
using DirectShowLib;

namespace TELVAREN.BravaFen.Runner.Utils
{
    public static class CamHelper
    {
        public const string CBMS_CAMERA_DEVICE1_PATH = "vid_0bda&pid_5942";
        public const string CBMS_CAMERA_DEVICE2_PATH = "vid_1bcf&pid_2283";

        public static bool IsCameraConnected()
        {
            return DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice)
                .Any(d => d.DevicePath.Contains(CBMS_CAMERA_DEVICE1_PATH) || d.DevicePath.Contains(CBMS_CAMERA_DEVICE2_PATH));
        }
    }
}
