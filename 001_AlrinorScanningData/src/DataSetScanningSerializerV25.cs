/*
 * Extends the 0.2.4 format by appending the instrument firmware string to each setup record, after
 * everything the earlier serializers write for it.
 */
using System.IO;
using System.Runtime.CompilerServices;
using Alrinor.Scanning.Data.DataSetScanningTableAdapters;
using Emd.Mathematics;
using Scancontrol;
using Alrinor.Trace;

namespace Alrinor.Scanning.Data
{
  /// <summary>
  /// Serializer for version 0.2.5	
  /// </summary>
  public class DataSetScanningSerializerV25 : DataSetScanningSerializerV24
  {
    #region Constructors

    [MethodImpl(MethodImplOptions.NoInlining)]
    public DataSetScanningSerializerV25(DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter)
      : base(dataset, streamReader, streamWriter)
    {
    }
    #endregion

    #region Methods

    /// <summary>
    /// BinaryWriter.Write(string) rejects null, so a missing firmware is stored as an empty string
    /// and reads back as empty rather than null.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void Save(DataSetScanning.SetupRow row)
    {
      base.Save(row);
      StreamWriter.Write(row.InstrumentFirmware ?? "");
    }

    /// <summary>
    /// Hook for the setup loader: in this version the firmware sits at this point of the record as
    /// a length-prefixed string.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override string GetLoadSetupInstrumentFirmware()
    {
      return StreamReader.ReadString();
    }
    #endregion
  }
}
