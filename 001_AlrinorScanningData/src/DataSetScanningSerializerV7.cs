/*
 * Writes and reads range-data records. Each record is a result Guid, a data index and an optional
 * blob slice given as a binary type and a path. On load, an empty path means no blob slice,
 * mirroring the type 0 and empty string that Save writes when the row has none.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Alrinor.Scanning.Data
{
	public class DataSetScanningSerializerV7 : DataSetScanningSerializerV6
	{ 
		#region Constructor

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DataSetScanningSerializerV7( DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter )
			: base( dataset, streamReader, streamWriter )
		{
		}

		#endregion

		#region Methods
		#region RangeData

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void LoadRangeData()
		{
			var resultRow = GetRow< DataSetScanning.ResultRow >( new Guid( StreamReader.ReadBytes( Const.LengthGuid ) ) );
			var dataIndex = StreamReader.ReadInt32();
			var binaryTypeNr = StreamReader.ReadInt32();
			var path = StreamReader.ReadString();
			var binaryTypeRow = BinaryTypes[ binaryTypeNr ];
			DataSetScanning.BlobSliceRow blobSliceRow = null;
			if( path != "" )
			{
				// The slice gets a new Guid on every load, because Save does not write the slice
				// ID.
				blobSliceRow = Dataset.BlobSlice.AddBlobSliceRow( Guid.NewGuid(), binaryTypeRow, path );
			}
			// Session and pass are not stored in this version, so both load as 0.
			const int Session = 0;
			const short Pass = 0;
			Dataset.RangeData.AddRangeDataRow( resultRow, dataIndex, blobSliceRow,
				Session, Pass );
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Save(DataSetScanning.RangeDataRow row)
		{
			StreamWriter.Write( (byte)DataSetScanning.ElementTypes.RangeData );
			StreamWriter.Write( row.ResultId.ToByteArray() );
			StreamWriter.Write( row.DataIndex );
			if( row.IsBlobSliceIdNull() )
			{
				// Zero with an empty path is the no-slice marker that LoadRangeData checks for.
				StreamWriter.Write( 0 );
				StreamWriter.Write( "" );
			}
			else
			{
				StreamWriter.Write( row.BlobSliceRow.BinaryTypeId );
				StreamWriter.Write( row.BlobSliceRow.Path );
			}
		}
		#endregion
		#endregion
	}
}
