/*
 * Base for wrappers that own a 64-bit native handle: a subclass supplies the handle through the
 * constructor or the Handle setter, and supplies DisposeHandle to release it. Dispose and the
 * finalizer both route into Dispose(bool), where a flag makes repeat calls do nothing.
 */
using System;
using System.Runtime.CompilerServices;

namespace DataCopy.PxxInternalAPIClrBinding
{
    public abstract class PxxDisposable : IDisposable
    {
        private UInt64 _Handle;
        /// <summary>
        /// Set by the constructor that takes a handle or by the Handle setter, and cleared after
        /// DisposeHandle has run.
        /// </summary>
        private bool _HandleInitialized;
        protected bool _disposed;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected PxxDisposable()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal PxxDisposable(UInt64 handle)
        {
            _Handle = handle;
            _HandleInitialized = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        ~PxxDisposable()
        {
            Dispose(false);
        }

        internal UInt64 Handle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _Handle = value;
                _HandleInitialized = true;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _Handle; }
        }

        internal bool HandleInitialized { [MethodImpl(MethodImplOptions.NoInlining)] get { return _HandleInitialized; } }
        protected abstract void DisposeHandle();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            Dispose(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            // When called from the finalizer, disposing is false, so the handle is left untouched
            // and only the disposed flag is set.
            if (disposing)
            {
                if(HandleInitialized)
                {
                    this.DisposeHandle();
                    _HandleInitialized = false;
                    // Finalization is suppressed only when a handle was released here; an object
                    // disposed without a handle still reaches the finalizer, which then returns at
                    // once.
                    GC.SuppressFinalize(this);
                }
            }

            _disposed = true;
        }
    }
}
