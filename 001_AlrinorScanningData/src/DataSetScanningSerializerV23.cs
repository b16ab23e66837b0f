/*
 * Uses the version 21 layout unchanged. It derives from version 21, not 22, so it does not take
 * the version 22 LoadResult override.
 */
using System.IO;
using System.Runtime.CompilerServices;

namespace Alrinor.Scanning.Data
{
    public class DataSetScanningSerializerV23 : DataSetScanningSerializerV21
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataSetScanningSerializerV23(DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter)
            : base(dataset,
                   streamReader,
                   streamWriter)
        {
        }
    }
}
