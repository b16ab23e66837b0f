/*
 * Wraps a native UTF-8 string object held by a ulong handle. Building one from a managed string
 * encodes it into a temporary zero-terminated unmanaged buffer, creates the native object from
 * that buffer and then frees the buffer. ToString reads the native bytes back and decodes them,
 * and DisposeHandle releases the native object.
 */
using System.Text;
using System;
using System.Runtime.InteropServices;

namespace DataCopy.PxxInternalAPIClrBinding
{
    internal class Utf8String : PxxObject
    {
        [DllImport("PxxInternalAPI.dll", EntryPoint = "Pxx_Utf8String_New", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern ulong Utf8StringNew(IntPtr utf8);
        [DllImport("PxxInternalAPI.dll", EntryPoint = "Pxx_Utf8String_Release", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Utf8StringRelease(ulong handle);
        [DllImport("PxxInternalAPI.dll", EntryPoint = "Pxx_Utf8String_Data", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Utf8StringData(ulong handle);
        [DllImport("PxxInternalAPI.dll", EntryPoint = "Pxx_Utf8String_SizeInBytes", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Utf8StringSizeInBytes(ulong handle);

        /// <summary>
        /// Returns memory from AllocHGlobal that the caller must pass to FreeUnmanaged. One extra
        /// byte holds the terminator: "é" encodes to 2 bytes, so 3 bytes are allocated.
        /// </summary>
        internal static IntPtr ToUnmanagedUtf8(string stringToMarshal)
        {
            /* copy C# string to unmanaged array */
            byte[] bytes = Encoding.UTF8.GetBytes(stringToMarshal);
            IntPtr tempString = Marshal.AllocHGlobal(bytes.Length + 1);   // allocate temporary unmanaged buffer
            Marshal.Copy(bytes, 0, tempString, bytes.Length);
            Marshal.WriteByte(tempString, bytes.Length, 0);               // add trailing \0
            return tempString;
        }

        internal static void FreeUnmanaged(IntPtr tempString)
        {
            // release temporary unmanaged buffer
            Marshal.FreeHGlobal(tempString);
        }

        /// <summary>
        /// Copies size bytes one at a time, appends a zero byte and decodes the whole array. That
        /// zero decodes to a single U+0000 char, which is then dropped. For size 3 the array has 4
        /// bytes and the result has 3 chars.
        /// </summary>
        private static string FromUnmanagedUtf8(IntPtr utf8, int size)
        {
            var data = new byte[size + 1];

            for (var i = 0; i < size; ++i)
            {
                data[i] = Marshal.ReadByte(utf8, i);
            }
            data[data.Length - 1] = 0; // '\0'

            char[] nativeUTF8 = Encoding.UTF8.GetChars(data);
            // remove ending character '\0'
            return new string(nativeUTF8, 0, nativeUTF8.Length - 1);
        }

        /// <summary>
        /// The temporary buffer is freed only after the native call returns, and Handle is assigned
        /// last.
        /// </summary>
        public Utf8String(string str)
        {
            var tempString = ToUnmanagedUtf8(str);
            var handle = Utf8StringNew(tempString);
            FreeUnmanaged(tempString);
            Handle = handle;
        }

        public Utf8String(ulong handle) : base(handle)
        {
        }

        /// <summary>
        /// Throws if no valid handle was set or if the native data pointer is null. The byte count
        /// comes from a separate native call on the same handle.
        /// </summary>
        public override string ToString()
        {
            if (HandleInitialized == false)
                throw new Exception("Internal string object has not been initialized correctly.");

            var strHandle = Utf8StringData(Handle);
            if (strHandle == IntPtr.Zero)
                throw new Exception("Failed to load string.");

            var size = Utf8StringSizeInBytes(Handle);
            return FromUnmanagedUtf8(strHandle, size);
        }

        protected override void DisposeHandle()
        {
            Utf8StringRelease(Handle);
        }
    }
}
