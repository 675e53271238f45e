// Stand-in for DirectShowLib (no registry serves it): Windows' own DirectShow COM interfaces, declared for the calls this program makes.
namespace DirectShowLib
{
    public enum CameraControlProperty
    {
        Pan = 0,
        Tilt,
        Roll,
        Zoom,
        Exposure,
        Iris,
        Focus
    }
}
