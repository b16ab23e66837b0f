using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Alrinor.Scanning.Measurement
{
    /// <summary>
    /// Memory diagnostics after large decode jobs such as previews.
    /// </summary>
    public static class DebugHelper
    {
        private static readonly TraceSource tracer = new TraceSource("SCANSTORE");

        /// <summary>
        /// Collects all generations and waits at most waitMs for the pending finalizers.
        /// </summary>
        public static void GcAll(int waitMs)
        {
            GC.Collect();
            Task.Run(() => GC.WaitForPendingFinalizers()).Wait(waitMs);
            GC.Collect();
        }

        public static void PrintMemInfo(bool forceFullCollection)
        {
            using (var process = Process.GetCurrentProcess())
            {
                tracer.TraceEvent(TraceEventType.Verbose, 0, "Memory: managed {0} bytes, working set {1} bytes",
                    GC.GetTotalMemory(forceFullCollection), process.WorkingSet64);
            }
        }
    }
}
