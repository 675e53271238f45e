/*
 * Pairs a raw memory pointer with an int size, copied by value.
 */
using System;

namespace TELVAREN.BravaFen.Runner
{
    public struct ImageInfo { public IntPtr data; public int     size; };
}
