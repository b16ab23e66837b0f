/*
 * Adds traverse records to the format at version 0.2.7. Save first writes everything the base
 * versions write. It then writes each row of Dataset.Traverse as a TRAVERSE type byte, its fields
 * and SeparatorMagic. On load, LoadTable passes the type to the base chain and also routes
 * TRAVERSE to LoadTraverse.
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
  /// Serializer for version 0.2.7
  /// </summary>
  public class DataSetScanningSerializerV27 : DataSetScanningSerializerV26
  {
    #region Constructors

    [MethodImpl(MethodImplOptions.NoInlining)]
    public DataSetScanningSerializerV27(DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter)
      : base(dataset, streamReader, streamWriter)
    {
    }
    #endregion

    #region Methods

    /// <summary>
    /// Each version first lets its base handle the type, then adds a case only for the type it
    /// introduced, so types from older versions keep loading as before.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void LoadTable(DataSetScanningSerializerV1.ItemType itemType)
    {
      base.LoadTable(itemType);
      switch (itemType)
      {
        case ItemType.TRAVERSE:
          LoadTraverse();
          break;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Save()
    {
      base.Save();
      foreach (DataSetScanning.TraverseRow row in Dataset.Traverse)
      {
        Save(row);
        StreamWriter.Write(SeparatorMagic);
      }
    }

    /// <summary>
    /// Field order here must match LoadTraverse and its overrides. Later versions append their
    /// columns by calling this method and then writing more.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void Save(DataSetScanning.TraverseRow row)
    {
      StreamWriter.Write((byte)ItemType.TRAVERSE);
      StreamWriter.Write(row.TraverseId.ToByteArray());
      StreamWriter.Write(row.ProjectId.ToByteArray());
      StreamWriter.Write(row.Timestamp.ToBinary());
      StreamWriter.Write(row.Name);
      StreamWriter.Write(row.Description);
      StreamWriter.Write(row.Creator);
      StreamWriter.Write(row.CurrentStationIdx);
      // State is read back with ReadInt32, so it must be written as an int.
      StreamWriter.Write(row.State);
      StreamWriter.Write(row.Distance);
      StreamWriter.Write(row.DeltaNorthing);
      StreamWriter.Write(row.DeltaEasting);
      StreamWriter.Write(row.DeltaHeight);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void LoadTraverse()
    {
      // Later versions override this method whole rather than extending it, because it adds the
      // row itself and leaves no point at which appended fields could be read.
      Guid traverseId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
      DataSetScanning.ProjectRow project = GetRow<DataSetScanning.ProjectRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));
      DateTime timestamp = DateTime.FromBinary(StreamReader.ReadInt64());
      string name = StreamReader.ReadString();
      string description = StreamReader.ReadString();
      string creator = StreamReader.ReadString();
      int currentStationIdx = StreamReader.ReadInt32();
      int state = StreamReader.ReadInt32();
      double distance = StreamReader.ReadDouble();
      double deltaNorthing = StreamReader.ReadDouble();
      double deltaEasting = StreamReader.ReadDouble();
      double deltaHeight = StreamReader.ReadDouble();

      // This format has no adjusted distance or azimuth delta, so those columns get 0.0 and NaN.
      DataSetScanning.TraverseRow row = Dataset.Traverse.AddTraverseRow(
        traverseId, timestamp, name, description, creator, project, currentStationIdx,
        state, distance, deltaNorthing, deltaEasting, deltaHeight, 0.0,
        double.NaN);
      DataRows.Add(traverseId, row);
    }
    #endregion
  }
}
