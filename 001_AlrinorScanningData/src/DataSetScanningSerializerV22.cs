using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Alrinor.Scanning.Data
{
    /// <summary>
    /// Changes the result record layout for this version.
    /// </summary>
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
            // Field order must match the result Save exactly; each read consumes the next bytes.
            Guid guid                                       = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            String name                                     = StreamReader.ReadString();

            Guid projectGuid                                = new Guid(StreamReader.ReadBytes(Const.LengthGuid));

            // Activity type, result state and scan mode are stored as keys into lookup tables that
            // must already be filled.
            DataSetScanning.ActivityTypeRow o               = this.ActivityTypes[StreamReader.ReadInt32()];

            Guid coordinateGuid                             = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            string resultType                               = StreamReader.ReadString();

            // The setup and coordinate rows must be loaded earlier, since GetRow looks them up by
            // id.
            DataSetScanning.SetupRow setup                  = GetRow<DataSetScanning.SetupRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));

            DataSetScanning.ResultStateRow resultState      = this.ResultStates[StreamReader.ReadInt32()];

            DateTime startTime                              = DateTime.FromBinary(StreamReader.ReadInt64());
            DateTime endTime                                = DateTime.FromBinary(StreamReader.ReadInt64());

            long zeroPlaneTimestamp                         = StreamReader.ReadInt64();

            String instrumentSerialNo                       = StreamReader.ReadString();
            double instrumentHeight                         = StreamReader.ReadDouble();
            double cameraHeight                             = StreamReader.ReadDouble();
            double zeroPlaneDistance                        = StreamReader.ReadDouble();
            double targetDistanceOffset                     = StreamReader.ReadDouble();

            int indexAtZeroPlane                            = StreamReader.ReadInt32();
            int numberOfScanPoints                          = StreamReader.ReadInt32();

            DataSetScanning.CoordinateRow coordinate        = GetRow<DataSetScanning.CoordinateRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));

            int scannerOriginTypeId                         = StreamReader.ReadInt32();

            int constantAzimuth                             = StreamReader.ReadInt32();
            int constantElevation                           = StreamReader.ReadInt32();
            int usedMinRange                                = StreamReader.ReadInt32();

            bool isOnlyRangeScanned                         = StreamReader.ReadBoolean();

            int modeId                                      = StreamReader.ReadInt32();
            // The stored value is a key into ScanModeTypes; the row gets that entry's
            // ScanModeTypeId.
            int scanModeTypeId                              = this.ScanModeTypes[modeId].ScanModeTypeId;

            int maxAzimuthValue                             = StreamReader.ReadInt32();
            int maxElevationValue                           = StreamReader.ReadInt32();
            int sensorTemperature                           = StreamReader.ReadInt32();

            bool isReadOnly                                 = StreamReader.ReadBoolean();
            string makeOf                                   = StreamReader.ReadString();
            // A count byte precedes the environment parameters, which take one byte each.
            byte numEnvParams                               = StreamReader.ReadByte();

            // there should be no env params, read to be on the save side
            if (numEnvParams > 0)
            {
                // The bytes are read only to move the stream past them; their values are
                // discarded.
                StreamReader.ReadBytes(numEnvParams);
            }

            // The two trailing arguments are not stored in this layout and take null and false.
            DataSetScanning.ResultRow row                   = Dataset.Result.AddResultRow(guid, name, projectGuid, o, coordinateGuid, resultType,
                           setup, resultState, startTime, endTime, zeroPlaneTimestamp, instrumentSerialNo, instrumentHeight,
                              cameraHeight, zeroPlaneDistance, targetDistanceOffset, indexAtZeroPlane, numberOfScanPoints,
                                    coordinate, scannerOriginTypeId, constantAzimuth, constantElevation, usedMinRange, isOnlyRangeScanned,
                                        scanModeTypeId, maxAzimuthValue, maxElevationValue, sensorTemperature,
                                            isReadOnly, makeOf, null, false);
            // Registering the row lets range data, pictures and target scans find it by id.
            DataRows.Add(guid, row);
        }
    }
}
