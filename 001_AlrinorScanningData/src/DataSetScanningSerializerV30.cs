/*
 * Version 0.3.0 appends the azimuth delta to traverse records. Save writes it after the 0.2.9
 * fields. LoadTraverse reads the full record again, now including deltaAz, instead of filling that
 * column with NaN.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Emd.Mathematics;
using Alrinor.Trace;

namespace Alrinor.Scanning.Data
{
  /// <summary>
  /// Serializer for version 0.3.0
  /// </summary>
  public class DataSetScanningSerializerV30 : DataSetScanningSerializerV29
  {
    #region Constructors

    [MethodImpl(MethodImplOptions.NoInlining)]
    public DataSetScanningSerializerV30(DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter)
      : base(dataset, streamReader, streamWriter)
    {
    }

    #endregion

    /// <summary>
    /// Through base.Save the record becomes the 0.2.7 fields, then AdjustedDistance, then DeltaAz,
    /// which is the order LoadTraverse below expects.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void Save(DataSetScanning.TraverseRow row)
    {
      base.Save(row);
      StreamWriter.Write(row.DeltaAz);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void LoadTraverse()
    {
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
      double adjustedDistance = StreamReader.ReadDouble();
      // The last double of the record. Streams from earlier versions do not contain it, and their
      // loaders fill the column with NaN instead.
      double deltaAz = StreamReader.ReadDouble();

      DataSetScanning.TraverseRow row = Dataset.Traverse.AddTraverseRow(
        traverseId, timestamp, name, description, creator, project, currentStationIdx,
        state, distance, deltaNorthing, deltaEasting, deltaHeight, adjustedDistance,
        deltaAz);
      DataRows.Add(traverseId, row);
    }

  }
}
