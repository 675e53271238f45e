using System;
using TELVAREN.BravaFen.Runner.CameraControlLib;

namespace TELVAREN.BravaFen.Runner.CameraController
{
    /// <summary>
    /// One camera property with its range as the camera reports it; Save writes Value and Flags
    /// to the camera.
    /// </summary>
    public class CameraProperty
    {
        private readonly Func<int, CameraPropertyFlags, int> _write;

        public string Id { get; private set; }
        public string Name { get; private set; }
        public int Value { get; set; }
        public int Min { get; private set; }
        public int Max { get; private set; }
        public int Default { get; private set; }
        public int MinimumStepSize { get; private set; }
        public bool Supported { get; private set; }
        public CameraPropertyFlags Flags { get; set; }

        internal CameraProperty(string id, bool supported, int min, int max, int step, int defaultValue, int value, CameraPropertyFlags flags, Func<int, CameraPropertyFlags, int> write)
        {
            Id = id;
            Name = id;
            Supported = supported;
            Min = min;
            Max = max;
            MinimumStepSize = step;
            Default = defaultValue;
            Value = value;
            Flags = flags;
            _write = write;
        }

        public void Save()
        {
            int hr = _write(Value, Flags);
            if (hr != 0)
            {
                Console.WriteLine("CameraProperty {0} not saved, hr:{1:X}", Id, hr);
            }
        }

        public void ResetToDefault()
        {
            Value = Default;
        }
    }
}
