// Stand-in for DirectShowLib (no registry serves it): Windows' own DirectShow COM interfaces, declared for the calls this program makes.
namespace DirectShowLib
{
    public enum VideoProcAmpProperty
    {
        Brightness = 0,
        Contrast,
        Hue,
        Saturation,
        Sharpness,
        Gamma,
        ColorEnable,
        WhiteBalance,
        BacklightCompensation,
        Gain
    }
}
