using System;
using System.Runtime.InteropServices;

namespace NativeData
{
    /// <summary>
    /// A native value of 48 bytes (a multiple of 16): its id followed by the raw data, which
    /// NotificationRaw and ConstantValueRaw decode.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AlignedStruct16
    {
        public UInt64 Id;
        public fixed byte Buffer[40];
    }
}
