/*
 * Reads and writes result records in a layout that builds on the DataSetScanningSerializerV8 one,
 * and inherits every other record kind from it. LoadResult reads the fields in the order Save
 * writes them after the ItemType tag. It looks up activity type, result state and scan mode by
 * integer and resolves setup and coordinate rows from stored GUIDs with GetRow. It then adds the
 * row to Dataset.Result and registers it in DataRows. This layout has no hardware-revision field,
 * so a fixed string fills that column on load.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace Alrinor.Scanning.Data
{
    /// <summary>
    /// Base of the DataSetScanningSerializerV10 to V13 classes, each of which overrides only the
    /// record kinds whose layout changes.
    /// </summary>
    public class DataSetScanningSerializerV9 : DataSetScanningSerializerV8
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataSetScanningSerializerV9(DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter)
            : base(dataset, streamReader, streamWriter)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void LoadResult()
        {
            // The result GUID comes first and later keys the row in DataRows.
            Guid resultId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            string name = StreamReader.ReadString();
            Guid activityId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            // The integers read after GUIDs are keys into ActivityTypes, ResultStates and
            // ScanModeTypes. Save writes them from ActivityTypeId, ResultStateId and ScanMode.
            DataSetScanning.ActivityTypeRow activityType = ActivityTypes[StreamReader.ReadInt32()];
            Guid executionContext = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            string scannerSerialNo = StreamReader.ReadString();
            // The setup reference is a GUID, resolved to a row with GetRow.
            DataSetScanning.SetupRow setupRow = GetRow<DataSetScanning.SetupRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));
            DataSetScanning.ResultStateRow resultState = ResultStates[StreamReader.ReadInt32()];
            // Started and Finished are stored as ToBinary longs and decoded with FromBinary, which
            // keeps their Kind.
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
            // For a null coordinate Save writes Guid.Empty, and that value goes to GetRow
            // unchanged.
            DataSetScanning.CoordinateRow coordinateRow = GetRow<DataSetScanning.CoordinateRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));
            int noOfReturns = StreamReader.ReadInt32();
            int noOfScannedLines = StreamReader.ReadInt32();
            int noOfInvalidTiltLines = StreamReader.ReadInt32();
            bool compensatorState = StreamReader.ReadBoolean();
            int scanModeIndex = StreamReader.ReadInt32();
            // The row stores the looked-up ScanModeTypeId, not the integer from the stream.
            int scanModeId = ScanModeTypes[scanModeIndex].ScanModeTypeId;
            int noOfBkLines = StreamReader.ReadInt32();
            int scanQuality = StreamReader.ReadInt32();
            bool upsideDown = StreamReader.ReadBoolean();

            // "1.0.1" fills the hardware-revision argument because this layout carries no such
            // field. DataSetScanningSerializerV11 reads a string from the stream in the same
            // position.
            DataSetScanning.ResultRow row = Dataset.Result.AddResultRow(resultId, name, activityId, activityType, executionContext, scannerSerialNo, setupRow, resultState, started, finished,
                totalSize, errorMessage, azimuthCenter, azimuthRange, elevationCenter, elevationRange, noOfLinesHorizontal, noOfLinesVertical, coordinateRow, noOfReturns, noOfScannedLines,
                noOfInvalidTiltLines, compensatorState, scanModeId, noOfBkLines, scanQuality, upsideDown, "1.0.1", null, false);

            // The row is kept in DataRows under its GUID, which is the value that picture and
            // range-data records carry to refer to their result.
            DataRows.Add(resultId, row);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Save(DataSetScanning.ResultRow row)
        {
            // Writes the tag first, then the fields in LoadResult's read order. UpsideDown is the
            // last field of this layout.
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
        }
    }
}
