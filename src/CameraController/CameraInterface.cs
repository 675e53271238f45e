using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using DirectShowLib;
using TELVAREN.BravaFen.Runner.CameraControlLib;

namespace TELVAREN.BravaFen.Runner.CameraController
{
    /// <summary>
    /// The camera's DirectShow filter, read and set through IAMCameraControl and IAMVideoProcAmp.
    /// </summary>
    public class CameraInterface : IDisposable
    {
        private static readonly Guid BaseFilterId = new Guid("56a86895-0ad4-11ce-b03a-0020af0ba770");

        private object _filter;
        private List<CameraProperty> _properties = new List<CameraProperty>();

        internal CameraInterface(DsDevice device)
        {
            Guid filterId = BaseFilterId;
            device.Mon.BindToObject(null, null, ref filterId, out _filter);
        }

        /// <summary>
        /// Reads every property's range and value from the camera again.
        /// </summary>
        public void Refresh()
        {
            _properties = new List<CameraProperty>();
            IAMCameraControl cameraControl = _filter as IAMCameraControl;
            if (cameraControl != null)
            {
                foreach (CameraControlProperty property in Enum.GetValues(typeof(CameraControlProperty)))
                {
                    int min, max, step, defaultValue, value;
                    CameraControlFlags caps, flags;
                    bool supported = cameraControl.GetRange(property, out min, out max, out step, out defaultValue, out caps) == 0;
                    supported = cameraControl.Get(property, out value, out flags) == 0 && supported;
                    _properties.Add(new CameraProperty(property.ToString(), supported, min, max, step, defaultValue, value, (CameraPropertyFlags)flags,
                        (v, f) => cameraControl.Set(property, v, (CameraControlFlags)f)));
                }
            }
            IAMVideoProcAmp videoProcAmp = _filter as IAMVideoProcAmp;
            if (videoProcAmp != null)
            {
                foreach (VideoProcAmpProperty property in Enum.GetValues(typeof(VideoProcAmpProperty)))
                {
                    int min, max, step, defaultValue, value;
                    VideoProcAmpFlags caps, flags;
                    bool supported = videoProcAmp.GetRange(property, out min, out max, out step, out defaultValue, out caps) == 0;
                    supported = videoProcAmp.Get(property, out value, out flags) == 0 && supported;
                    _properties.Add(new CameraProperty(property.ToString(), supported, min, max, step, defaultValue, value, (CameraPropertyFlags)flags,
                        (v, f) => videoProcAmp.Set(property, v, (VideoProcAmpFlags)f)));
                }
            }
        }

        public IEnumerable<CameraProperty> GetSupportedProperties()
        {
            return _properties.Where(p => p.Supported).ToList();
        }

        public void Dispose()
        {
            if (_filter != null)
            {
                Marshal.ReleaseComObject(_filter);
                _filter = null;
            }
        }
    }
}
