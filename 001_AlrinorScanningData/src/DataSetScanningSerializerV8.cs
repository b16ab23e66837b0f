/*
 * Extends the V6 result layout with one more trailing Int32, the scan quality. Save writes it
 * last, and LoadResult reads it after the back-scan line count. Everything before it is read in
 * the same order as in V6, with the same lookups through ActivityTypes, ResultStates,
 * ScanModeTypes and GetRow. The new row is added to the Result table and stored in DataRows under
 * its ID. All other element types use the layouts of the V4 to V7 serializers this class derives
 * from.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Alrinor.Scanning.Data
{
	public class DataSetScanningSerializerV8 : DataSetScanningSerializerV7
	{ 
		#region Constructor

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DataSetScanningSerializerV8( DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter )
			: base( dataset, streamReader, streamWriter )
		{
		}

		#endregion

		#region Methods
		#region Result

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void LoadResult()
		{
			// Each Guid field is Const.LengthGuid raw bytes, the form that ToByteArray produces in
			// Save.
			var resultId = new Guid( StreamReader.ReadBytes( Const.LengthGuid ) );
			var name = StreamReader.ReadString();
			var activityId = new Guid( StreamReader.ReadBytes( Const.LengthGuid ) );
			var activityType = ActivityTypes[ StreamReader.ReadInt32() ];
			var executionContext = new Guid( StreamReader.ReadBytes( Const.LengthGuid ) );
			var scannerSerialNo = StreamReader.ReadString();
			var setupRow = GetRow< DataSetScanning.SetupRow >( new Guid( StreamReader.ReadBytes( Const.LengthGuid ) ) );
			var resultState = ResultStates[ StreamReader.ReadInt32() ];
			var started = DateTime.FromBinary( StreamReader.ReadInt64() );
			var finished = DateTime.FromBinary( StreamReader.ReadInt64() );
			var totalSize = StreamReader.ReadInt64();
			var errorMessage = StreamReader.ReadString();
			var azimuthCenter = StreamReader.ReadDouble();
			var azimuthRange = StreamReader.ReadDouble();
			var elevationCenter = StreamReader.ReadDouble();
			var elevationRange = StreamReader.ReadDouble();
			var noOfLinesHorizontal = StreamReader.ReadInt32();
			var noOfLinesVertical = StreamReader.ReadInt32();
			// The coordinate Guid may be Guid.Empty, which Save writes for a result with no
			// coordinate. It is passed to GetRow as read.
			var coordinateRow = GetRow< DataSetScanning.CoordinateRow >( new Guid( StreamReader.ReadBytes( Const.LengthGuid ) ) );
			var numReturned = StreamReader.ReadInt32();
			var numScannedLines = StreamReader.ReadInt32();
			var numInvalidTiltLines = StreamReader.ReadInt32();
			var compensatorState = StreamReader.ReadBoolean();
			var scanModeTypeId = StreamReader.ReadInt32();
			// ScanModeTypes is indexed by the number Save wrote from row.ScanMode, and the row
			// stores the entry's own ScanModeTypeId.
			var scanModeTypeRow = ScanModeTypes[ scanModeTypeId ];
			var scanMode = scanModeTypeRow.ScanModeTypeId;
			var numberOfBackScanLines = StreamReader.ReadInt32();			
			// Scan quality is the only field this layout adds. Reading it after
			// numberOfBackScanLines matches its place at the end of Save.
			var scanQuality = StreamReader.ReadInt32();
			
			// scanQuality now fills the argument that V3 and V6 set to 0. The false, version
			// string, null and false after it remain fixed literals.
			var row = Dataset.Result.AddResultRow( resultId, name, activityId, activityType, executionContext,
				scannerSerialNo, setupRow, resultState, started, finished,
				totalSize, errorMessage, azimuthCenter, azimuthRange,
				elevationCenter, elevationRange, noOfLinesHorizontal,
				noOfLinesVertical, coordinateRow, numReturned, numScannedLines, numInvalidTiltLines,
				compensatorState, scanMode, numberOfBackScanLines, scanQuality, false,
				"1.0.1", null, false );
			// The row is kept in DataRows, keyed by resultId, once it is in the table.
			DataRows.Add( resultId, row );
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Save(DataSetScanning.ResultRow row)
		{
			StreamWriter.Write( (byte)DataSetScanning.ElementTypes.Result );
			StreamWriter.Write( row.ResultId.ToByteArray() );
			StreamWriter.Write( row.Name );
			StreamWriter.Write( row.ActivityId.ToByteArray() );
			StreamWriter.Write( row.ActivityTypeId );
			StreamWriter.Write( row.ExecutionContext.ToByteArray() );
			StreamWriter.Write( row.ScannerSerialNo );
			StreamWriter.Write( row.SetupId.ToByteArray() );
			StreamWriter.Write( row.ResultStateId );
			StreamWriter.Write( row.Started.ToBinary() );
			StreamWriter.Write( row.Finished.ToBinary() );
			StreamWriter.Write( row.TotalSize );
			StreamWriter.Write( row.ErrorMessage );
			StreamWriter.Write( row.AzimuthCenter );
			StreamWriter.Write( row.AzimuthRange );
			StreamWriter.Write( row.ElevationCenter );
			StreamWriter.Write( row.ElevationRange );
			StreamWriter.Write( row.NoOfLinesHorizontal );
			StreamWriter.Write( row.NoOfLinesVertical );
			StreamWriter.Write( row.IsCoordinateNull() ? Guid.Empty.ToByteArray() : row.Coordinate.ToByteArray() );
			StreamWriter.Write( row.NumReturns );
			StreamWriter.Write( row.NumScannedLines );
			StreamWriter.Write( row.NumInvalidTiltLines );
			StreamWriter.Write( row.CompensatorState );
			StreamWriter.Write( row.ScanMode );
			StreamWriter.Write( row.NumberOfBackScanLines );
			// Written last, so all earlier fields keep the same positions as in a V6 result
			// record.
			StreamWriter.Write( row.ScanQuality );
		}
		#endregion

		#endregion
	}
}
