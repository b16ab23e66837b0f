/*
 * Turns the 16-byte-aligned native record NativeData.AlignedStruct16 into a packed notification
 * header. The id comes from the record, and code, category and severity are read in that order
 * from its buffer. Each value is read as a 32-bit int, and the pointer then moves on by the size
 * of that enum's underlying type.
 */
using System;
using System.Runtime.InteropServices;
using DataCopy.PxxInternalAPIClrBinding;

namespace NativeNotifications
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct NotificationRaw
    {
        public static unsafe explicit operator NotificationRaw(NativeData.AlignedStruct16 e)
        {
            NotificationRaw r = new NotificationRaw();
            r.id = e.Id;
            byte* dptr = e.Buffer;
            r.code = (NotificationCode)(*(int*)dptr);
            dptr += Marshal.SizeOf(Enum.GetUnderlyingType(typeof(NotificationCode)));
            r.category = (NotificationCategory)(*(int*)dptr);
            dptr += Marshal.SizeOf(Enum.GetUnderlyingType(typeof(NotificationCategory)));
            r.severity = (NotificationSeverity)(*(int*)dptr);

            return r;
        }

        #region Data
        internal UInt64 id;
        internal NotificationCode code;
        internal NotificationCategory category;
        internal NotificationSeverity severity;

        #endregion
    }
}
