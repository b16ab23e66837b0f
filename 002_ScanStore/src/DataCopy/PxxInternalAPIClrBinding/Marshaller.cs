using System;
using NativeInterop;

namespace DataCopy.PxxInternalAPIClrBinding
{
    /// <summary>
    /// Turns a string into a native UTF-8 string object for the duration of a call; Handle is
    /// the native object's handle.
    /// </summary>
    internal class Marshaller : IDisposable
    {
        private readonly Utf8String _string;

        public Marshaller(string value)
        {
            _string = new Utf8String(value);
        }

        public UInt64 Handle { get { return _string.Handle; } }

        public void Dispose()
        {
            _string.Dispose();
        }
    }

    /// <summary>
    /// A zero-terminated ANSI copy of a string in unmanaged memory; Handle is its address.
    /// </summary>
    internal class NullTerminatedAnsiStringRaw : IDisposable
    {
        private readonly AnsiStringHandle _string;

        public NullTerminatedAnsiStringRaw(string value)
        {
            _string = new AnsiStringHandle(value);
        }

        public UInt64 Handle { get { return (UInt64)_string.Handle.ToInt64(); } }

        public void Dispose()
        {
            _string.Dispose();
        }
    }
}
