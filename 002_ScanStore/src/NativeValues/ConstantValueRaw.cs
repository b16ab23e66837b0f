/*
 * Unpacks a 16-byte-aligned native record into a constant value. The id comes from the record.
 * characteristics, objectReference, the double and the ushort are read from the buffer at byte
 * offsets 0, 8, 16 and 24. The two 64-bit fields are read as signed and cast to ulong without
 * changing their bits, so -1 becomes ulong.MaxValue.
 */
using System;


namespace NativeValues
{
    internal struct ConstantValueRaw
    {
        public static unsafe explicit operator ConstantValueRaw(NativeData.AlignedStruct16 e)
        {
            ConstantValueRaw r = new ConstantValueRaw();
            r.id = e.Id;
            byte* dptr = e.Buffer;
            r.characteristics = (ulong) *((long*)dptr);
            dptr += 8;
            r.objectReference = (ulong)*((long*)dptr);
            dptr += 8;
            r.doubleValue = *((double*)dptr);
            dptr += 8;
            r.shortValue = *((ushort*)dptr);

            return r;
        }

        #region Data
        internal UInt64 id;
        internal UInt64 characteristics;
        internal UInt64 objectReference;
        internal Double doubleValue;
        internal UInt16 shortValue;
        #endregion

    }
}
