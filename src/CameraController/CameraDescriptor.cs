using System.Collections.Generic;
using System.Linq;
using DirectShowLib;
using TELVAREN.BravaFen.Runner.CameraControlLib;

namespace TELVAREN.BravaFen.Runner.CameraController
{
    /// <summary>
    /// A video input device as DirectShow lists it.
    /// </summary>
    public class CameraDescriptor : ICameraDescriptor
    {
        private readonly DsDevice _device;

        public string Name
        {
            get { return _device.Name; }
        }

        public string DevicePath
        {
            get { return _device.DevicePath; }
        }

        private CameraDescriptor(DsDevice device)
        {
            _device = device;
        }

        public static IEnumerable<CameraDescriptor> GetAll()
        {
            return DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice).Select(d => new CameraDescriptor(d)).ToList();
        }

        /// <summary>
        /// The camera of that name whose device path holds pathPart, or null.
        /// </summary>
        public static CameraDescriptor Find(string name, string pathPart)
        {
            return GetAll().FirstOrDefault(c => c.Name == name && c.DevicePath.Contains(pathPart));
        }

        public CameraInterface Create()
        {
            return new CameraInterface(_device);
        }
    }
}
