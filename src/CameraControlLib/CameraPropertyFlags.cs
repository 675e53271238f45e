/*
 * Bit flags for camera properties; Relative (16) combines with either mode.
 */
using System;

namespace TELVAREN.BravaFen.Runner.CameraControlLib
{
    [Flags]
    public enum CameraPropertyFlags
    {
        None = 0,
        Automatic = 1,
        Manual = 2,
        Relative = 16
    }
}
