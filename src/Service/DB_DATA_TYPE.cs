/*
 * Stored data kinds, numbered from 0: audio, image, mask image.
 */
namespace TELVAREN.BravaFen.Runner.Service
{
    public enum DB_DATA_TYPE
    {
        TYPE_AUDIO = 0,
        TYPE_IMAGE,
        TYPE_MASK_IMAGE
    }
}
