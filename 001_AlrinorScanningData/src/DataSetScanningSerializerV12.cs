/*
 * Reads and writes setup records, overriding only that record kind of the inherited layout.
 * LoadSetup reads the fields in the order Save writes them after its ItemType tag: the setup's
 * GUID, a setup type integer, project and station point references by GUID, instrument strings,
 * station geometry, a timestamp, a name and thresholds. Columns with no field in the stream are
 * filled from two helper calls and from fixed defaults. The row is then added to Dataset.Setup and
 * registered in DataRows.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace Alrinor.Scanning.Data
{
    public class DataSetScanningSerializerV12 : DataSetScanningSerializerV11
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataSetScanningSerializerV12(DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter)
            : base(dataset, streamReader, streamWriter)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void LoadSetup()
        {
            Guid setupId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            // The setup type integer is the value Save writes from SetupTypeId.
            DataSetScanning.SetupTypeRow setupType = SetupTypes[StreamReader.ReadInt32()];
            // Project and station point are stored as GUIDs and turned back into rows with GetRow.
            DataSetScanning.ProjectRow projectRow = GetRow<DataSetScanning.ProjectRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));
            string instrumentSerialNr = StreamReader.ReadString();
            string instrumentType = StreamReader.ReadString();
            DataSetScanning.PointRow stationPoint = GetRow<DataSetScanning.PointRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));
            double heightOverPoint = StreamReader.ReadDouble();
            double orientation = StreamReader.ReadDouble();
            double omega = StreamReader.ReadDouble();
            double phi = StreamReader.ReadDouble();
            // The timestamp is a ToBinary long, so its Kind survives the round trip through
            // FromBinary.
            DateTime timestamp = DateTime.FromBinary(StreamReader.ReadInt64());
            string name = StreamReader.ReadString();
            double userDefinedOrientation = StreamReader.ReadDouble();
            int checkBackSightIndex = StreamReader.ReadInt32();
            double thresholdPosition = StreamReader.ReadDouble();
            double thresholdHeight = StreamReader.ReadDouble();
            double thresholdOrientation = StreamReader.ReadDouble();
            // Save writes nothing after ThresholdOrientation, so the result GUID and instrument
            // firmware come from these helper calls, not from fields this class writes.
            Guid resultGUID = GetLoadSetupResultGuid();
            string instrumentFW = GetLoadSetupInstrumentFirmware();
            // These columns have no field in this layout, so they get fixed defaults: an empty
            // GPS position message, source 0, DateTime.MinValue, 0 and Guid.Empty.
            const string gpsPositionMessage = "";
            const short gpsPositionSource = 0;
            DateTime gpsPositionTime = DateTime.MinValue;
            uint modificationIndex = 0;
            Guid thumbnailId = Guid.Empty;

            DataSetScanning.SetupRow row =
                Dataset.Setup.AddSetupRow(
                    setupId,
                    projectRow,
                    instrumentSerialNr,
                    instrumentType,
                    setupType,
                    stationPoint,
                    heightOverPoint,
                    orientation,
                    omega,
                    phi,
                    timestamp,
                    name,
                    userDefinedOrientation,
                    checkBackSightIndex,
                    thresholdPosition,
                    thresholdHeight,
                    thresholdOrientation,
                    resultGUID,
                    instrumentFW,
                    gpsPositionMessage,
                    gpsPositionSource,
                    gpsPositionTime,
                    modificationIndex,
                    thumbnailId);

            // The setup is kept in DataRows under its GUID, which is the value that result records
            // store to refer to their setup.
            DataRows.Add(setupId, row);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Save(DataSetScanning.SetupRow row)
        {
            StreamWriter.Write((byte)ItemType.SETUP);
            StreamWriter.Write(row.SetupId.ToByteArray());
            StreamWriter.Write(row.SetupTypeId);
            StreamWriter.Write(row.ProjectId.ToByteArray());
            // BinaryWriter.Write(string) throws on a null string, so a null serial number or
            // instrument type is written as an empty string. It then loads back as empty, not
            // null.
            StreamWriter.Write(row.InstrumentSerialNr ?? "");
            StreamWriter.Write(row.InstrumentType ?? "");
            // StationPoint is written as the GUID that LoadSetup resolves through
            // GetRow<PointRow>.
            StreamWriter.Write(row.StationPoint.ToByteArray());
            StreamWriter.Write(row.HeightOverPoint);
            StreamWriter.Write(row.Orientation);
            StreamWriter.Write(row.Omega);
            StreamWriter.Write(row.Phi);
            StreamWriter.Write(row.Timestamp.ToBinary());
            StreamWriter.Write(row.Name);
            StreamWriter.Write(row.UserDefinedOrientation);
            StreamWriter.Write(row.CheckBackSightIndex);
            StreamWriter.Write(row.ThresholdPosition);
            StreamWriter.Write(row.ThresholdHeight);
            // The record ends here. GPS fields, modification index, thumbnail, result GUID and
            // firmware are not written in this layout.
            StreamWriter.Write(row.ThresholdOrientation);
        }
    }
}
