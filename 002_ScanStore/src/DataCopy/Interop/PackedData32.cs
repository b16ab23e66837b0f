/*
 * Byte-packed 40-byte layout: an 8-byte value followed by 32 inline bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DataCopy.Interop
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    unsafe struct PackedData32
    {
        internal ulong Value;
        internal fixed byte Data[32];
    }
}
