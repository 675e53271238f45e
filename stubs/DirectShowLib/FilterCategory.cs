// Stand-in for DirectShowLib (no registry serves it): Windows' own DirectShow COM interfaces, declared for the calls this program makes.
using System;

namespace DirectShowLib
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11d0-BD3B-00A0C911CE86");
    }
}
