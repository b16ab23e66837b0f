/*
 * Wraps a native lookup-table object, held as a 64-bit handle, for managed callers. The
 * constructor passes the handle to the PxxObject base. IsGenerated and SaveLocally pass that
 * handle to entry points of PxxInternalAPI.dll, and DisposeHandle hands it to the native release
 * call. Resolution and Temperature come from the creator and are only stored here, never read from
 * the native side. Each call into the DLL is followed by
 * StackWorkaroundForMissingPInvokingviaCalli.
 */
namespace DataCopy.PxxInternalAPIClrBinding
{
    using global::System;
    using global::System.Runtime.CompilerServices;
    using global::System.Runtime.InteropServices;
    using global::System.Security;

    public class LookupTable : PxxObject
    {
        /// <summary>
        /// The native result is marshalled as a one-byte value, so any nonzero byte reads as true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I1)]
        [DllImport(@"PxxInternalAPI.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = @"Pxx_LookupTable_IsGenerated")]
        public static extern bool Pxx_LookupTable_IsGenerated(UInt64 instance);

        /// <summary>
        /// Both arguments are handles: the path is passed as the handle of a Marshaller built from
        /// the string, not as a string.
        /// </summary>
        [DllImport(@"PxxInternalAPI.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = @"Pxx_LookupTable_SaveLocally")]
        public static extern void Pxx_LookupTable_SaveLocally(UInt64 instance, UInt64 filepath);

        [DllImport(@"PxxInternalAPI.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = @"Pxx_LookupTable_Release")]
        public static extern void Pxx_LookupTable_Release(UInt64 instance);

        /// <summary>
        /// Both values are fixed here, because the private setters leave no other way to change
        /// them.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public LookupTable(global::System.UInt64 handle, ScanResolution resolution, global::Alrinor.Scanning.Measurement.LookupTableTemperature temperature)
            : base(handle)
        {

            this.Resolution = resolution;

            this.Temperature = temperature;

        }

        private ScanResolution _Resolution;

        public ScanResolution Resolution
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                return _Resolution;
            }

            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            private set
            {
                _Resolution = value;
            }
        }

        private global::Alrinor.Scanning.Measurement.LookupTableTemperature _Temperature;

        public global::Alrinor.Scanning.Measurement.LookupTableTemperature Temperature
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                return _Temperature;
            }

            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            private set
            {
                _Temperature = value;
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool IsGenerated()
        {
            bool __retVal = Pxx_LookupTable_IsGenerated(this.Handle);
            StackWorkaroundForMissingPInvokingviaCalli();
            return __retVal;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void SaveLocally(string path)
        {
            // The Marshaller is disposed only when the using block ends, after the native call has
            // returned, so the path handle stays alive for the whole call.
            using (Marshaller mrshlr = new Marshaller(path))
            {
                Pxx_LookupTable_SaveLocally(this.Handle, mrshlr.Handle);
                StackWorkaroundForMissingPInvokingviaCalli();
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        protected override void DisposeHandle()
        {
            Pxx_LookupTable_Release(this.Handle);
            StackWorkaroundForMissingPInvokingviaCalli();
        }
    }
}
