/*
 * Extends the V3 result layout with two trailing fields, the scan-mode type number and the
 * back-scan line count, so results keep their scan mode across a save and load instead of
 * receiving a fixed value. LoadResult reads the same leading fields as V3 in the same order. It
 * resolves lookups through ActivityTypes, ResultStates, ScanModeTypes and GetRow, adds the row to
 * the Result table, and records it in DataRows by ID. Save writes the V3 fields and then ScanMode
 * and NumberOfBackScanLines.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Alrinor.Scanning.Data
{
	public class DataSetScanningSerializerV6 : DataSetScanningSerializerV5
	{
		#region Constructor

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DataSetScanningSerializerV6( DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter )
			: base( dataset, streamReader, streamWriter )
		{
		}

		#endregion

		#region Methods

		#region Result

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void LoadResult()
		{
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
			var coordinateRow = GetRow< DataSetScanning.CoordinateRow >( new Guid( StreamReader.ReadBytes( Const.LengthGuid ) ) );
			var numReturned = StreamReader.ReadInt32();
			var numScannedLines = StreamReader.ReadInt32();
			var numInvalidTiltLines = StreamReader.ReadInt32();
			var compensatorState = StreamReader.ReadBoolean();
			// The stored number is the value Save writes from row.ScanMode, and it is used as a
			// key into ScanModeTypes.
			var scanModeTypeId = StreamReader.ReadInt32();
			var scanModeTypeRow = ScanModeTypes[ scanModeTypeId ];
			// The row receives the ScanModeTypeId of the looked-up entry, not the raw integer from
			// the stream.
			var scanMode = scanModeTypeRow.ScanModeTypeId;
			// The back-scan line count now comes from the stream, where V3 fixed it at 0.
			var numberOfBackScanLines = StreamReader.ReadInt32();
			// Scan quality is not in this layout, so the argument after numberOfBackScanLines
			// stays 0. The remaining literals are the same as in V3.
			var row = Dataset.Result.AddResultRow( resultId, name, activityId, activityType, executionContext,
				scannerSerialNo, setupRow, resultState, started, finished,
				totalSize, errorMessage, azimuthCenter, azimuthRange,
				elevationCenter, elevationRange, noOfLinesHorizontal,
				noOfLinesVertical, coordinateRow, numReturned, numScannedLines, numInvalidTiltLines,
				compensatorState, scanMode, numberOfBackScanLines, 0, false,
				"1.0.1", null, false );
			// The row is stored in DataRows after the table insert, as in V3.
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
			// The two new fields go last, after the compensator flag, so every earlier field sits
			// where it does in a V3 record.
			StreamWriter.Write( row.ScanMode );
			StreamWriter.Write( row.NumberOfBackScanLines );
		}
		#endregion

		#endregion
	}
}
