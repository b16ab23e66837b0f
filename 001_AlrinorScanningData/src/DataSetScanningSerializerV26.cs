/*
 * Extends the 0.2.5 format with GPS position data on each setup record: a message string, a 16-bit
 * source and a time. Save appends these three after the fields the base versions write. LoadSetup
 * reads the whole setup record in one pass, calling the GetLoadSetupResultGuid and
 * GetLoadSetupInstrumentFirmware hooks at the positions where earlier versions placed those
 * fields.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Alrinor.Scanning.Data.DataSetScanningTableAdapters;
using Emd.Mathematics;
using Scancontrol;
using Alrinor.Trace;

namespace Alrinor.Scanning.Data
{
  /// <summary>
  /// Serializer for version 0.2.6	
  /// </summary>
  public class DataSetScanningSerializerV26 : DataSetScanningSerializerV25
  {
    #region Constructors

    [MethodImpl(MethodImplOptions.NoInlining)]
    public DataSetScanningSerializerV26(DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter)
      : base(dataset, streamReader, streamWriter)
    {
    }
    #endregion

    #region Methods

    /// <summary>
    /// A null message becomes an empty string because BinaryWriter cannot write a null string. The
    /// time is stored as the Int64 from DateTime.ToBinary, which keeps its Kind through FromBinary.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void Save(DataSetScanning.SetupRow row)
    {
      base.Save(row);
      StreamWriter.Write(row.GpsPositionMessage ?? String.Empty);
      // The loader reads this with ReadInt16, so GpsPositionSource must be written as a 16-bit
      // value to keep the rest of the record aligned.
      StreamWriter.Write(row.GpsPositionSource);
      StreamWriter.Write(row.GpsPositionTime.ToBinary());
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void LoadSetup()
    {
      Guid setupId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
      DataSetScanning.SetupTypeRow setupTypeRow = SetupTypes[StreamReader.ReadInt32()];
      DataSetScanning.ProjectRow projectRow =
        GetRow<DataSetScanning.ProjectRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));
      string instrumentSerialNr = StreamReader.ReadString();
      string instrumentType = StreamReader.ReadString();
      DataSetScanning.PointRow pointRow =
        GetRow<DataSetScanning.PointRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));
      double heightOverPoint = StreamReader.ReadDouble();
      double orientation = StreamReader.ReadDouble();
      double omega = StreamReader.ReadDouble();
      double phi = StreamReader.ReadDouble();
      DateTime timestamp = DateTime.FromBinary(StreamReader.ReadInt64());
      string name = StreamReader.ReadString();
      double userDefinedOrientation = StreamReader.ReadDouble();
      int checkBackSightIndex = StreamReader.ReadInt32();
      double thresholdPosition = StreamReader.ReadDouble();
      double thresholdHeight = StreamReader.ReadDouble();
      double thresholdOrientation = StreamReader.ReadDouble();
      // These two reads go through virtual hooks, so the layout at this point follows whichever
      // version's overrides are active.
      Guid resultId = GetLoadSetupResultGuid();
      string instrumentFirmware = GetLoadSetupInstrumentFirmware();
      string gpsPositionMessage = StreamReader.ReadString();
      short gpsPositionSource = StreamReader.ReadInt16();
      DateTime gpsPositionTime = DateTime.FromBinary(StreamReader.ReadInt64());
      // The format stores no modification index or thumbnail, so loaded setups start with 0 and
      // Guid.Empty.
      uint modificationIndex = 0;
      Guid thumbnailId = Guid.Empty;


      DataSetScanning.SetupRow setupRow =
        Dataset.Setup.AddSetupRow(setupId, projectRow, instrumentSerialNr, instrumentType,
          setupTypeRow, pointRow, heightOverPoint, orientation,
          omega, phi, timestamp, name,
          userDefinedOrientation, checkBackSightIndex, thresholdPosition, thresholdHeight, thresholdOrientation, resultId, instrumentFirmware,
          gpsPositionMessage, gpsPositionSource, gpsPositionTime, modificationIndex, thumbnailId);
      // Registered in DataRows under its id, the same map the traverse and point loaders fill, so
      // later lookups by that id can find it.
      DataRows.Add(setupId, setupRow);
    }
    #endregion
  }
}
