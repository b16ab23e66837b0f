/*
 * Reads and writes result records in a layout that differs from the V10 one by a single trailing
 * string, the scanner hardware revision. Every other record kind is inherited. LoadResult reads
 * the fields in the order Save writes them after its ItemType tag. It resolves the referenced
 * setup and coordinate rows from stored GUIDs and the lookup tables from stored integers. It then
 * adds the row to Dataset.Result and registers it in DataRows under its GUID.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace Alrinor.Scanning.Data
{
    /// <summary>
    /// Overrides only the result record. Pictures, range data and the rest come from
    /// DataSetScanningSerializerV10 and its bases.
    /// </summary>
    public class DataSetScanningSerializerV11 : DataSetScanningSerializerV10
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataSetScanningSerializerV11(DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter)
            : base(dataset, streamReader, streamWriter)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void LoadResult()
        {
            // The result's own GUID serves both as the row's id and as its DataRows key at the
            // end.
            Guid resultId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            string name = StreamReader.ReadString();
            Guid activityId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            // ActivityTypes, ResultStates and ScanModeTypes are keyed by the integers that Save
            // writes from ActivityTypeId, ResultStateId and ScanMode.
            DataSetScanning.ActivityTypeRow activityType = ActivityTypes[StreamReader.ReadInt32()];
            Guid executionContext = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            string scannerSerialNo = StreamReader.ReadString();
            // Setup and coordinate are references by GUID, turned back into rows with GetRow. For
            // a missing coordinate Save writes Guid.Empty, and that value is passed to GetRow
            // unchanged.
            DataSetScanning.SetupRow setupRow = GetRow<DataSetScanning.SetupRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));
            DataSetScanning.ResultStateRow resultState = ResultStates[StreamReader.ReadInt32()];
            // DateTime values are stored as ToBinary longs, which keep the Kind together with the
            // ticks, and are restored with FromBinary.
            DateTime started = DateTime.FromBinary(StreamReader.ReadInt64());
            DateTime finished = DateTime.FromBinary(StreamReader.ReadInt64());
            long totalSize = StreamReader.ReadInt64();
            string errorMessage = StreamReader.ReadString();
            double azimuthCenter = StreamReader.ReadDouble();
            double azimuthRange = StreamReader.ReadDouble();
            double elevationCenter = StreamReader.ReadDouble();
            double elevationRange = StreamReader.ReadDouble();
            int noOfLinesHorizontal = StreamReader.ReadInt32();
            int noOfLinesVertical = StreamReader.ReadInt32();
            DataSetScanning.CoordinateRow coordinateRow = GetRow<DataSetScanning.CoordinateRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));
            int noOfReturns = StreamReader.ReadInt32();
            int noOfScannedLines = StreamReader.ReadInt32();
            int noOfInvalidTiltLines = StreamReader.ReadInt32();
            bool compensatorState = StreamReader.ReadBoolean();
            int scanModeIndex = StreamReader.ReadInt32();
            // The row stores the ScanModeTypeId of the looked-up entry, not the integer read from
            // the stream.
            int scanModeId = ScanModeTypes[scanModeIndex].ScanModeTypeId;
            int noOfBkLines = StreamReader.ReadInt32();
            int scanQuality = StreamReader.ReadInt32();
            bool upsideDown = StreamReader.ReadBoolean();
            // This trailing string is what sets this layout apart from
            // DataSetScanningSerializerV9, which fills the same column with a fixed string.
            string hwRevision = StreamReader.ReadString();

            DataSetScanning.ResultRow row =
                Dataset.Result.AddResultRow(
                    resultId,
                    name,
                    activityId,
                    activityType,
                    executionContext,
                    scannerSerialNo,
                    setupRow,
                    resultState,
                    started,
                    finished,
                    totalSize,
                    errorMessage,
                    azimuthCenter,
                    azimuthRange,
                    elevationCenter,
                    elevationRange,
                    noOfLinesHorizontal,
                    noOfLinesVertical,
                    coordinateRow,
                    noOfReturns,
                    noOfScannedLines,
                    noOfInvalidTiltLines,
                    compensatorState,
                    scanModeId,
                    noOfBkLines,
                    scanQuality,
                    upsideDown,
                    hwRevision,
                    null,
                    false);

            // The new row is kept in DataRows under its GUID, which is the value that picture and
            // range-data records store to refer to their result.
            DataRows.Add(resultId, row);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Save(DataSetScanning.ResultRow row)
        {
            // Writes the tag byte, then the fields in LoadResult's read order.
            // ScannerHardwareRevision must stay last to match the final read.
            StreamWriter.Write((byte)ItemType.RESULT);
            StreamWriter.Write(row.ResultId.ToByteArray());
            StreamWriter.Write(row.Name);
            StreamWriter.Write(row.ActivityId.ToByteArray());
            StreamWriter.Write(row.ActivityTypeId);
            StreamWriter.Write(row.ExecutionContext.ToByteArray());
            StreamWriter.Write(row.ScannerSerialNo);
            StreamWriter.Write(row.SetupId.ToByteArray());
            StreamWriter.Write(row.ResultStateId);
            StreamWriter.Write(row.Started.ToBinary());
            StreamWriter.Write(row.Finished.ToBinary());
            StreamWriter.Write(row.TotalSize);
            StreamWriter.Write(row.ErrorMessage);
            StreamWriter.Write(row.AzimuthCenter);
            StreamWriter.Write(row.AzimuthRange);
            StreamWriter.Write(row.ElevationCenter);
            StreamWriter.Write(row.ElevationRange);
            StreamWriter.Write(row.NoOfLinesHorizontal);
            StreamWriter.Write(row.NoOfLinesVertical);
            // A null coordinate is written as Guid.Empty, so the field keeps the same width either
            // way.
            StreamWriter.Write(row.IsCoordinateNull() ? Guid.Empty.ToByteArray() : row.Coordinate.ToByteArray());
            StreamWriter.Write(row.NumReturns);
            StreamWriter.Write(row.NumScannedLines);
            StreamWriter.Write(row.NumInvalidTiltLines);
            StreamWriter.Write(row.CompensatorState);
            StreamWriter.Write(row.ScanMode);
            StreamWriter.Write(row.NumberOfBackScanLines);
            StreamWriter.Write(row.ScanQuality);
            StreamWriter.Write(row.UpsideDown);
            // Unlike the instrument strings in DataSetScanningSerializerV12, this string is
            // written as is, with no empty-string substitution.
            StreamWriter.Write(row.ScannerHardwareRevision);
        }
    }
}
