/*
 * Version 0.2.9 appends one field to two existing records: the adjusted distance of a traverse and
 * the unadjusted version number of a point. Each Save override calls the base writer and then
 * writes the new value. Each load override reads the complete record itself, because the inherited
 * loaders add the row before the new field could be read.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Emd.Mathematics;
using Alrinor.Trace;

namespace Alrinor.Scanning.Data
{
  /// <summary>
  /// Serializer for version 0.2.9
  /// </summary>
  public class DataSetScanningSerializerV29 : DataSetScanningSerializerV28
  {
    #region Constructors

    [MethodImpl(MethodImplOptions.NoInlining)]
    public DataSetScanningSerializerV29(DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter)
      : base(dataset, streamReader, streamWriter)
    {
    }
    #endregion

    #region Methods

    /// <summary>
    /// Appended after the base traverse fields, so LoadTraverse reads it right after DeltaHeight.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void Save(DataSetScanning.TraverseRow row)
    {
      base.Save(row);
      StreamWriter.Write(row.AdjustedDistance);
    }

    /// <summary>
    /// Repeats the 0.2.7 read sequence and adds adjustedDistance. The azimuth delta is still absent
    /// in this format and stays NaN.
    /// </summary>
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

      DataSetScanning.TraverseRow row = Dataset.Traverse.AddTraverseRow(
        traverseId, timestamp, name, description, creator, project, currentStationIdx,
        state, distance, deltaNorthing, deltaEasting, deltaHeight, adjustedDistance,
        double.NaN);
      DataRows.Add(traverseId, row);
    }

    /// <summary>
    /// UnadjustedVersion goes last, after the base point fields, and the loader reads it back as an
    /// Int32.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void Save(DataSetScanning.PointRow row)
    {
      base.Save(row);
      StreamWriter.Write(row.UnadjustedVersion);
    }

    /// <summary>
    /// Reads the point fields in stream order, then the appended Int32, and registers the new row
    /// in DataRows under its id.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void LoadPoint()
    {
      Guid pointId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
      DateTime timestamp = DateTime.FromBinary(StreamReader.ReadInt64());
      bool isControlPoint = StreamReader.ReadBoolean();
      string name = StreamReader.ReadString();
      DataSetScanning.ProjectRow project = GetRow<DataSetScanning.ProjectRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));
      bool isDeleted = StreamReader.ReadBoolean();
      int currentVersion = StreamReader.ReadInt32();

      int unadjustedVersion = StreamReader.ReadInt32();
      DataSetScanning.PointRow row =
        Dataset.Point.AddPointRow(pointId, timestamp, isControlPoint, name, project,
        isDeleted, currentVersion, unadjustedVersion);
      DataRows.Add(pointId, row);
    }
    #endregion
  }
}
