/*
 * Adds traverse setup records at version 0.2.8. Each record links a traverse and a station index
 * to a setup, a foresight result id and an optional original coordinate. They are written after
 * every record of the base versions, including the traverses, so the traverse a setup points to
 * has already been read when LoadTraverseSetup looks it up through GetRow.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Emd.Mathematics;
using Alrinor.Trace;

namespace Alrinor.Scanning.Data
{
  /// <summary>
  /// Serializer for version 0.2.8
  /// </summary>
  public class DataSetScanningSerializerV28 : DataSetScanningSerializerV27
  {
    #region Constructors

    [MethodImpl(MethodImplOptions.NoInlining)]
    public DataSetScanningSerializerV28(DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter)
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
      case ItemType.TRAVERSESETUP:
        LoadTraverseSetup();
        break;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Save()
    {
      base.Save();
      foreach (DataSetScanning.TraverseSetupRow row in Dataset.TraverseSetup)
      {
        Save(row);
        StreamWriter.Write(SeparatorMagic);
      }
    }

    /// <summary>
    /// Private and non-virtual, unlike the traverse writer, so subclasses cannot append fields to
    /// this record.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void Save(DataSetScanning.TraverseSetupRow row)
    {
      StreamWriter.Write((byte)ItemType.TRAVERSESETUP);
      StreamWriter.Write(row.TraverseId.ToByteArray());
      StreamWriter.Write(row.StationIdx);
      StreamWriter.Write(row.SetupId.ToByteArray());
      StreamWriter.Write(row.CanClose);
      StreamWriter.Write(row.ForesightResultId.ToByteArray());
      StreamWriter.Write(row.IsModifiedStation);
      // A missing original coordinate is written as Guid.Empty, so the record keeps a fixed
      // length. With the types the loader expects, that is 1 type byte, four 16-byte ids, an Int32
      // and two booleans: 71 bytes before the separator.
      StreamWriter.Write(row.IsOrgCoordinateIdNull() ? Guid.Empty.ToByteArray() : row.OrgCoordinateId.ToByteArray());
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void LoadTraverseSetup()
    {
      DataSetScanning.TraverseRow traverse =
        GetRow<DataSetScanning.TraverseRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));
      int stationIdx = StreamReader.ReadInt32();
      // The setup and foresight ids are passed on as plain Guids, whereas the traverse and the
      // original coordinate are resolved to rows through GetRow.
      Guid setupId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
      bool canClose = StreamReader.ReadBoolean();
      Guid foresightId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
      bool isModifiedStation = StreamReader.ReadBoolean();
      DataSetScanning.CoordinateRow orgCoordinate = GetRow<DataSetScanning.CoordinateRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));

      Dataset.TraverseSetup.AddTraverseSetupRow(traverse, stationIdx, setupId, canClose, foresightId, isModifiedStation, orgCoordinate);
    }
    #endregion
  }
}
