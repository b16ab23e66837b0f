/*
 * Wraps the exported functions of PxxInternalAPI.dll for startup, shutdown, version lookup, the
 * native last-error code and thread-pool registration. Each extern binds to its entry point with
 * the Cdecl convention. The managed methods forward to these externs. Init, GetThreadPool and
 * SetThreadPool then read the native last-error code straight after the call and throw a plain
 * Exception if it is not Error.Ok. Release and GetVersion do no error check, and the error code
 * itself is never put into the thrown exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace DataCopy.PxxInternalAPIClrBinding
{
    /// <summary>
    /// Provides static methods to manage the PxxInternalAPI.
    /// </summary>
    public class Api
    {
        #region Imports
        /// <summary>
        /// Callers see failures of the other calls through this code, so it has to be read right
        /// after the call it belongs to, before another native call can change it.
        /// </summary>
        [DllImport("PxxInternalAPI.dll", EntryPoint = "Pxx_Api_GetLastError", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern Error Pxx_Api_GetLastError();

        [DllImport("PxxInternalAPI.dll", EntryPoint = "Pxx_Api_SetLastError", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Pxx_Api_SetLastError(Error errorCode);

        [DllImport("PxxInternalAPI.dll", EntryPoint = "Pxx_Api_New", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Pxx_Api_New();

        [DllImport("PxxInternalAPI.dll", EntryPoint = "Pxx_Api_Release", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Pxx_Api_Release();

        [DllImport("PxxInternalAPI.dll", EntryPoint = "Pxx_Api_GetVersion", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern Pxx_Version Pxx_Api_GetVersion();

        [DllImport("PxxInternalAPI.dll", EntryPoint = "Pxx_Api_DIRegisterThreadPool", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Pxx_Api_DIRegisterThreadPool(UInt64 threadPoolHandle);

        [DllImport("PxxInternalAPI.dll", EntryPoint = "Pxx_Api_DIRetrieveThreadPool", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 Pxx_Api_DIRetrieveThreadPool();
        #endregion

        #region Methods
        /// <summary>
        /// NoInlining stops the JIT from inlining these wrappers, so each stays a separate method
        /// call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Error GetLastError()
        {
            return Pxx_Api_GetLastError();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetLastError(Error error)
        {
            Pxx_Api_SetLastError(error);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Version GetVersion()
        {
            // Each component is cast to int before the Version constructor gets it. If a cast
            // gives a negative number, the constructor throws instead of returning a version.
            Pxx_Version ver = Pxx_Api_GetVersion();
            return new Version((int)ver.Major,
                (int)ver.Minor, (int)ver.Patch,
                (int)ver.Build);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Init()
        {
            Pxx_Api_New();
            // The check runs straight after Pxx_Api_New, so any non-Ok code, even one left over
            // from earlier, makes Init throw.
            var error = GetLastError();
            if (error != Error.Ok)
            {
                throw new Exception("Failed to initialize API.");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Release()
        {
            Pxx_Api_Release();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PxxThreadPool GetThreadPool()
        {
            // The raw handle is wrapped in a PxxThreadPool only after the error check passes, so a
            // failed lookup never yields an object.
            UInt64 ret = Pxx_Api_DIRetrieveThreadPool();
            var error = GetLastError();
            if (error != Error.Ok)
            {
                throw new Exception("Failed to retrieve ThreadPool.");
            }
            return new PxxThreadPool(ret);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetThreadPool(PxxThreadPool threadPool)
        {
            // Only the numeric handle is passed to the native side.
            Pxx_Api_DIRegisterThreadPool(threadPool.Handle);
            var error = GetLastError();
            if (error != Error.Ok)
            {
                throw new Exception("Failed to retrieve ThreadPool.");
            }
        }
        #endregion

    }
}
