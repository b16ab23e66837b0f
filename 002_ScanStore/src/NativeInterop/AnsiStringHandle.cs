/*
 * Copies a managed string into an unmanaged zero-terminated ANSI buffer and releases it once,
 * through Dispose or the finalizer.
 */
namespace NativeInterop
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    // Holds a zero-terminated ANSI copy of a string in unmanaged memory, suitable for PInvoke.
    internal class AnsiStringHandle : IDisposable
    {
        public readonly IntPtr Handle;

        /// <summary>
        /// Set after the first release, so later Dispose or finalizer calls return early.
        /// </summary>
        protected bool disposed;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AnsiStringHandle(String value)
        {
            Handle = Marshal.StringToHGlobalAnsi(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        ~AnsiStringHandle()
        {
            Dispose(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            Dispose(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Dispose(bool explicitDisposing)
        {
            if (disposed)
                return;

            // A null input string gives a zero handle, so there is nothing to free.
            if (Handle != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(Handle);
                // The buffer is already freed, so the finalizer need not run.
                GC.SuppressFinalize(this);
            }
            disposed = true;
        }
    }
}
