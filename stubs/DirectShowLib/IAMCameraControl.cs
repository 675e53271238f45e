// Stand-in for DirectShowLib (no registry serves it): Windows' own DirectShow COM interfaces, declared for the calls this program makes.
using System.Runtime.InteropServices;

namespace DirectShowLib
{
    [ComImport, Guid("C6E13370-30AC-11d0-A18C-00A0C9118956"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAMCameraControl
    {
        [PreserveSig]
        int GetRange([In] CameraControlProperty property, out int min, out int max, out int steppingDelta, out int defaultValue, out CameraControlFlags capsFlags);

        [PreserveSig]
        int Set([In] CameraControlProperty property, [In] int value, [In] CameraControlFlags flags);

        [PreserveSig]
        int Get([In] CameraControlProperty property, out int value, out CameraControlFlags flags);
    }
}
