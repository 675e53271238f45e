/*
 * Failure causes covering missing executables or devices, bad output paths, and unknown errors.
 */
namespace TELVAREN.BravaFen.Runner.Service.Components
{
    public enum ERROR_CODE
    {
        EXECUTABLE_MISSING,
        VIDEO_DEVICE_MISSING,
        AUDIO_DEVICE_MISSING,
        OUTPUT_PATH_INVALID,
        UNKNOWN
    }
}
