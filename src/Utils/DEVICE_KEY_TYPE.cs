/*
 * Keys for stored device fields, numbered explicitly from 0.
 */
namespace TELVAREN.BravaFen.Runner.Utils
{
    public enum DEVICE_KEY_TYPE
    {
        NAME = 0,
        TOKEN = 1,
        CREATEDAT = 2,
        LICENSE = 3
    };
}
