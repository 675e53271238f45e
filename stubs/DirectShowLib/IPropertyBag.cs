// Stand-in for DirectShowLib (no registry serves it): Windows' own DirectShow COM interfaces, declared for the calls this program makes.
using System;
using System.Runtime.InteropServices;

namespace DirectShowLib
{
    [ComImport, Guid("55272A00-42CB-11CE-8135-00AA004BB851"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IPropertyBag
    {
        [PreserveSig]
        int Read([In, MarshalAs(UnmanagedType.LPWStr)] string propertyName, [Out, MarshalAs(UnmanagedType.Struct)] out object value, [In] IntPtr errorLog);
    }
}
