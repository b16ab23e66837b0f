using System;
using System.Runtime.CompilerServices;

namespace DataCopy.PxxInternalAPIClrBinding
{
    /// <summary>
    /// Base of the wrappers around native PxxInternalAPI objects. The native calls report failure
    /// only through Pxx_Api_GetLastError, so callers check it right after each call.
    /// </summary>
    public abstract class PxxObject : PxxDisposable
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected PxxObject()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected PxxObject(UInt64 handle)
            : base(handle)
        {
        }

        /// <summary>
        /// Throws when the last native call failed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CheckLastError()
        {
            var error = Api.GetLastError();
            if (error != Error.Ok)
            {
                throw new Exception(string.Format("PxxInternalAPI call failed: {0}.", error));
            }
        }

        /// <summary>
        /// Same as CheckLastError.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void QueryLastError()
        {
            CheckLastError();
        }

        /// <summary>
        /// Called right after a P/Invoke; as a method of its own that is never inlined it keeps the
        /// caller's frame intact after the native call. It does nothing else.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void StackWorkaroundForMissingPInvokingviaCalli()
        {
        }
    }

    /// <summary>
    /// The native thread pool's handle, as retrieved from and registered with the API.
    /// </summary>
    public class PxxThreadPool
    {
        public PxxThreadPool(UInt64 handle)
        {
            Handle = handle;
        }

        public UInt64 Handle { get; private set; }
    }
}
