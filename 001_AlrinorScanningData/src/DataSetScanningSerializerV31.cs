/*
 * Adds user intensity map records at version 0.3.1, each made of an id and two corner points
 * stored as four single-precision values. In Save they follow all base records, each ending with
 * SeparatorMagic. LoadTable routes USERINTENSITYMAP to LoadUserIntensityMap.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Emd.Mathematics;
using Alrinor.Trace;

namespace Alrinor.Scanning.Data
{
  /// <summary>
  /// Serializer for version 0.3.1
  /// </summary>
  public class DataSetScanningSerializerV31 : DataSetScanningSerializerV30
  {
    #region Constructors

    [MethodImpl(MethodImplOptions.NoInlining)]
    public DataSetScanningSerializerV31(DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter)
      : base(dataset, streamReader, streamWriter)
    {
    }
    #endregion

    #region Methods

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void LoadTable(DataSetScanningSerializerV1.ItemType itemType)
    {
      base.LoadTable(itemType);
      switch (itemType)
      {
        case ItemType.USERINTENSITYMAP:
          LoadUserIntensityMap();
          break;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Save()
    {
      base.Save();
      foreach (DataSetScanning.UserIntensityMapRow row in Dataset.UserIntensityMap)
      {
        Save(row);
        StreamWriter.Write(SeparatorMagic);
      }
    }

    /// <summary>
    /// Layout is a type byte, a 16-byte id, then X1, Y1, X2, Y2. The loader reads each coordinate
    /// with ReadSingle, so they must be written as float, which gives 33 bytes before the
    /// separator.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void Save(DataSetScanning.UserIntensityMapRow row)
    {
      StreamWriter.Write((byte)ItemType.USERINTENSITYMAP);
      StreamWriter.Write(row.UserIntensityMapId.ToByteArray());
      StreamWriter.Write(row.X1);
      StreamWriter.Write(row.Y1);
      StreamWriter.Write(row.X2);
      StreamWriter.Write(row.Y2);
    }

    /// <summary>
    /// Reads the fields in the order Save writes them and adds the row straight to
    /// Dataset.UserIntensityMap.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void LoadUserIntensityMap()
    {
      Guid id = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
      float x1 = StreamReader.ReadSingle();
      float y1 = StreamReader.ReadSingle();
      float x2 = StreamReader.ReadSingle();
      float y2 = StreamReader.ReadSingle();
      Dataset.UserIntensityMap.AddUserIntensityMapRow(id, x1, y1, x2, y2);
    }
    #endregion
  }
}
