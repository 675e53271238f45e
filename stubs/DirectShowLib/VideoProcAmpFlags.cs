// Stand-in for DirectShowLib (no registry serves it): Windows' own DirectShow COM interfaces, declared for the calls this program makes.
using System;

namespace DirectShowLib
{
    [Flags]
    public enum VideoProcAmpFlags
    {
        None = 0,
        Auto = 0x1,
        Manual = 0x2
    }
}
