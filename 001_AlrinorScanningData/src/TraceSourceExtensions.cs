using System;
using System.Diagnostics;

namespace Alrinor.Scanning.Data
{
    public static class TraceSourceExtensions
    {
        /// <summary>Traces an exception with its stack trace as an error.</summary>
        public static void TraceException(this TraceSource traceSource, Exception ex)
        {
            traceSource.TraceEvent(TraceEventType.Error, 0, ex.ToString());
        }
    }
}
