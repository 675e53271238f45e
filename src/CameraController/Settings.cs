using System.Collections.Generic;
using TELVAREN.BravaFen.Runner.CameraControlLib;

namespace TELVAREN.BravaFen.Runner.CameraController
{
    /// <summary>
    /// The camera settings window's choices: the camera to prefer and the properties it shows, by
    /// lower-case id.
    /// </summary>
    public class Settings
    {
        public ICameraDescriptor DefaultCamera { get; set; }

        public List<string> AllowedProperties { get; set; } = new List<string>()
        {
            "brightness", "contrast", "saturation", "sharpness", "whitebalance", "gain", "exposure", "focus", "zoom"
        };
    }
}
