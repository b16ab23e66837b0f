using System;
using System.Runtime.InteropServices;

namespace DataCopy.PxxInternalAPIClrBinding
{
    /// <summary>
    /// An event popped from a native event queue: the subscription it belongs to and its payload.
    /// Payload layouts: a notification holds three ints (code, category, severity); a lookup table
    /// progress holds UInt64 current, UInt64 final, double progress and UInt16 thread id at byte
    /// offsets 0, 8, 16 and 24.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct PxxEvent
    {
        public ulong Subscription;
        public fixed byte Data[40];

        public static explicit operator PxxLookupTableGenerationNotification(PxxEvent e)
        {
            int* p = (int*)e.Data;
            return new PxxLookupTableGenerationNotification
            {
                Code = (NotificationCode)p[0],
                Category = (NotificationCategory)p[1],
                Severity = (NotificationSeverity)p[2]
            };
        }

        public static explicit operator PxxLookupTableGenerationProgress(PxxEvent e)
        {
            byte* p = e.Data;
            return new PxxLookupTableGenerationProgress
            {
                Current = *(UInt64*)p,
                Final = *(UInt64*)(p + 8),
                Progress = *(double*)(p + 16),
                ThreadId = *(UInt16*)(p + 24)
            };
        }
    }

    /// <summary>
    /// A native notification, as LookupTableGenerator.OnNotification takes it.
    /// </summary>
    public class Notification_Event
    {
        public NotificationCode Code { get; set; }
        public NotificationCategory Category { get; set; }
        public NotificationSeverity Severity { get; set; }
    }

    /// <summary>
    /// A native lookup table generation progress, as LookupTableGenerator.OnProgress takes it.
    /// </summary>
    public class LookupTableGenerator_Progress
    {
        public UInt64 Current { get; set; }
        public UInt64 Final { get; set; }
        public double Progress { get; set; }
        public UInt16 ThreadId { get; set; }
    }

    /// <summary>
    /// The notification payload PxxEventQueue raises; it is the generator's Notification_Event, so
    /// the generator's handler subscribes directly.
    /// </summary>
    public class PxxLookupTableGenerationNotification : Notification_Event
    {
    }

    public class PxxLookupTableGenerationProgress : LookupTableGenerator_Progress
    {
    }
}
