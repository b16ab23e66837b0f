/*
 * Extends the environmental-correction item with a geometric-correction double: the writer appends
 * it after the V32 fields, and the reader, replaced rather than extended, reads the five V32
 * doubles plus this sixth one.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
namespace Alrinor.Scanning.Data
{
  public class DataSetScanningSerializerV33 : DataSetScanningSerializerV32
  {
    #region Constructors

    [MethodImpl(MethodImplOptions.NoInlining)]
    public DataSetScanningSerializerV33(DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter)
      : base(dataset, streamReader, streamWriter)
    {
    }

    #endregion

    #region Region for private/internal/public methods
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void Save(DataSetScanning.EnvironmentalCorrectionRow row)
    {
      base.Save(row);
      // Appended after the base fields, and still before the SeparatorMagic that V32's Save writes
      // after each row.
      StreamWriter.Write(row.GeometricCorrection);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void LoadEnvironmentalCorrection()
    {
      Guid environmentalCorrectionId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
      double temperature = StreamReader.ReadDouble();
      double pressure = StreamReader.ReadDouble();
      double groundHeight = StreamReader.ReadDouble();
      double userDefCorrection = StreamReader.ReadDouble();
      double atmosphericCorrection = StreamReader.ReadDouble();
      double geometricCorrection = StreamReader.ReadDouble();
      // The geometric correction now fills the argument that V32 sets to 0.
      Dataset.EnvironmentalCorrection.AddEnvironmentalCorrectionRow(environmentalCorrectionId, temperature, pressure, groundHeight, userDefCorrection, atmosphericCorrection, geometricCorrection,false);

    }
    #endregion
  }
}
