/*
 * Feature ids begin at 1001, so 0 matches no member.
 */
namespace TELVAREN.BravaFen.Runner.Utils
{
    public enum MLFEAT_TYPE
    {
        PEOPLE_COUNT = 1001,
        AUDIO_APP = 1002,
        FACE_MASK_DETECTION_APP = 1003,
        HAND_GESTURE = 1004
    }
}
