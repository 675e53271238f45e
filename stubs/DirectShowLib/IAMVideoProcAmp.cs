// Stand-in for DirectShowLib (no registry serves it): Windows' own DirectShow COM interfaces, declared for the calls this program makes.
using System.Runtime.InteropServices;

namespace DirectShowLib
{
    [ComImport, Guid("C6E13360-30AC-11d0-A18C-00A0C9118956"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAMVideoProcAmp
    {
        [PreserveSig]
        int GetRange([In] VideoProcAmpProperty property, out int min, out int max, out int steppingDelta, out int defaultValue, out VideoProcAmpFlags capsFlags);

        [PreserveSig]
        int Set([In] VideoProcAmpProperty property, [In] int value, [In] VideoProcAmpFlags flags);

        [PreserveSig]
        int Get([In] VideoProcAmpProperty property, out int value, out VideoProcAmpFlags flags);
    }
}
