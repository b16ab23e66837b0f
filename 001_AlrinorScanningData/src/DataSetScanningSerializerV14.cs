/*
 * Reads and writes range-data rows in the version 14 binary layout, and takes everything else from
 * the version 13 serializer. Save writes a type byte, the result id, data index, session and a
 * blob-slice reference. LoadRangeData reads the same fields back in the same order. It does not
 * read the leading type byte.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Alrinor.Scanning.Data
{
    public class DataSetScanningSerializerV14 : DataSetScanningSerializerV13
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataSetScanningSerializerV14(DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter)
            : base(dataset,
                   streamReader, 
                   streamWriter)
        { }

        #region [Load/Save RangeData Rows]

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void LoadRangeData()
        {
            DataSetScanning.ResultRow result = GetRow<DataSetScanning.ResultRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));

            int index = StreamReader.ReadInt32();
            int session = StreamReader.ReadInt32();
            Guid blobSliceGuid = new Guid(StreamReader.ReadBytes(Const.LengthGuid));

            DataSetScanning.BlobSliceRow blobSliceRow = null;
            // An empty guid marks a row with no blob slice. Only in that case are the binary type
            // id and path missing from the stream, so this check keeps the reader aligned with
            // what Save wrote.
            if (Guid.Empty != blobSliceGuid)
            {
                DataSetScanning.BinaryTypeRow binaryTypeRow = this.BinaryTypes[StreamReader.ReadInt32()];
                string path = StreamReader.ReadString();

                blobSliceRow = this.Dataset.BlobSlice.AddBlobSliceRow(blobSliceGuid, binaryTypeRow, path);
            }

            // The trailing short is always stored as zero because this layout holds no value for
            // it.
            Dataset.RangeData.AddRangeDataRow(result, index, blobSliceRow, session, (short)0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Save(DataSetScanning.RangeDataRow row)
        {
            StreamWriter.Write((byte)ItemType.RANGEDATA);
            StreamWriter.Write(row.ResultId.ToByteArray());

            StreamWriter.Write(row.DataIndex);
            StreamWriter.Write(row.Session);

            if (row.IsBlobSliceIdNull())
                StreamWriter.Write(Guid.Empty.ToByteArray());
            else
            {
                StreamWriter.Write(row.BlobSliceId.ToByteArray());
                StreamWriter.Write(row.BlobSliceRow.BinaryTypeId);
                StreamWriter.Write(row.BlobSliceRow.Path);
            }
        }
        #endregion
    }
}
