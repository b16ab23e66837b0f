/*
 * Changes only how result rows are read, and keeps version 21 saving and all other loading.
 * LoadResult reads the following in a fixed order: id, name, activity, execution context, scanner
 * serial, setup reference, state, start and end times, size, error text, angle centers and ranges,
 * line counts, coordinate reference, scan counts, mode, quality, temperature, an upside-down flag,
 * hardware revision and a count of extra parameter bytes. It then adds the row and records it in
 * DataRows. Integer ids are mapped to rows through ActivityTypes, ResultStates and ScanModeTypes,
 * and guid references are resolved with GetRow.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Alrinor.Scanning.Data
{
    public class DataSetScanningSerializerV22 : DataSetScanningSerializerV21
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataSetScanningSerializerV22(DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter)
            : base(dataset,
                   streamReader,
                   streamWriter)
        {
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void LoadResult()
        {
            Guid resultId                                   = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            String name                                     = StreamReader.ReadString();

            Guid activityId                                 = new Guid(StreamReader.ReadBytes(Const.LengthGuid));

            // The stored integer selects the activity type row through ActivityTypes. ResultStates
            // and ScanModeTypes below are used the same way.
            DataSetScanning.ActivityTypeRow activityType    = this.ActivityTypes[StreamReader.ReadInt32()];

            Guid executionContext                           = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            string scannerSerialNo                          = StreamReader.ReadString();

            DataSetScanning.SetupRow setup                  = GetRow<DataSetScanning.SetupRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));

            DataSetScanning.ResultStateRow resultState      = this.ResultStates[StreamReader.ReadInt32()];

            DateTime startTime                              = DateTime.FromBinary(StreamReader.ReadInt64());
            DateTime endTime                                = DateTime.FromBinary(StreamReader.ReadInt64());

            long totalSize                                  = StreamReader.ReadInt64();

            String errorMessage                             = StreamReader.ReadString();
            double azimuthCenter                            = StreamReader.ReadDouble();
            double azimuthRange                             = StreamReader.ReadDouble();
            double elevationCenter                          = StreamReader.ReadDouble();
            double elevationRange                           = StreamReader.ReadDouble();

            int noOfLinesHorizontal                         = StreamReader.ReadInt32();
            int noOfLinesVertical                           = StreamReader.ReadInt32();

            DataSetScanning.CoordinateRow coordinate        = GetRow<DataSetScanning.CoordinateRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));

            int numReturns                                  = StreamReader.ReadInt32();

            int numScannedLines                             = StreamReader.ReadInt32();
            int numInvalidTiltLines                         = StreamReader.ReadInt32();
            int usedMinRange                                = StreamReader.ReadInt32();

            bool compensatorState                           = StreamReader.ReadBoolean();

            int modeId                                      = StreamReader.ReadInt32();
            // The stored mode id is not used directly. It is looked up in ScanModeTypes, and that
            // row's ScanModeTypeId goes into the result.
            int scanModeTypeId                              = this.ScanModeTypes[modeId].ScanModeTypeId;

            int numberOfBackScanLines                       = StreamReader.ReadInt32();
            int scanQuality                                 = StreamReader.ReadInt32();
            int sensorTemperature                           = StreamReader.ReadInt32();

            bool upsideDown                                 = StreamReader.ReadBoolean();
            string scannerHardwareRevision                  = StreamReader.ReadString();
            byte numEnvParams                               = StreamReader.ReadByte();

            // there should be no env params, read to be on the save side
            if (numEnvParams > 0)
            {
                // Each counted parameter is skipped as one byte: a count of 3 drops the next 3
                // bytes, so reading continues after them.
                StreamReader.ReadBytes(numEnvParams);
            }

            // The last two arguments are fixed to null and false because this layout stores
            // nothing for them. Any skipped parameter bytes are not kept.
            DataSetScanning.ResultRow row                   = Dataset.Result.AddResultRow(resultId, name, activityId, activityType, executionContext, scannerSerialNo,
                           setup, resultState, startTime, endTime, totalSize, errorMessage, azimuthCenter,
                              azimuthRange, elevationCenter, elevationRange, noOfLinesHorizontal, noOfLinesVertical,
                                    coordinate, numReturns, numScannedLines, numInvalidTiltLines, usedMinRange, compensatorState,
                                        scanModeTypeId, numberOfBackScanLines, scanQuality, sensorTemperature,
                                            upsideDown, scannerHardwareRevision, null, false);
            // The row is recorded in DataRows under its id, as LoadProject does for project rows.
            DataRows.Add(resultId, row);
        }
    }
}
