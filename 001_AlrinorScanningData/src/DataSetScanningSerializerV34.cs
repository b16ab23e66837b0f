/*
 * Adds a double-scan flag to activities and results, and lets range-data items carry an optional
 * inline blob-slice record. The Activity and Result writers append one bool after the V32 layout.
 * LoadActivity and LoadResult repeat V32's readers with that bool read last. Range data is written
 * without calling the base writer: result id, data index, session, pass, then either Guid.Empty or
 * a blob-slice Guid followed by its binary type and path. LoadRangeData reads those two extra
 * fields only when the Guid is not empty.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
namespace Alrinor.Scanning.Data
{
  public class DataSetScanningSerializerV34 : DataSetScanningSerializerV33
  {
    #region Constructors

    [MethodImpl(MethodImplOptions.NoInlining)]
    public DataSetScanningSerializerV34(DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter)
      : base(dataset, streamReader, streamWriter)
    {
    }

    #endregion

    #region Region for private/internal/public methods

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void Save(DataSetScanning.ActivityRow row)
    {
      // A null DoubleScan is written as false, so the field is always one byte and LoadActivity
      // reads it unconditionally.
      base.Save(row);
      StreamWriter.Write(!row.IsDoubleScanNull() && row.DoubleScan);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void Save(DataSetScanning.ResultRow row)
    {
      base.Save(row);
      // Written straight from the row; LoadResult reads it right after the
      // environmental-correction Guid.
      StreamWriter.Write(row.DoubleScan);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void Save(DataSetScanning.RangeDataRow row)
    {
      // The base writer is not called, so this method alone defines the range-data layout that
      // LoadRangeData reads back.
      StreamWriter.Write((byte)DataSetScanningSerializerV1.ItemType.RANGEDATA);
      StreamWriter.Write(row.ResultId.ToByteArray());
      StreamWriter.Write(row.DataIndex);
      // Session (int) is written before pass (short); LoadRangeData reads them in this order.
      StreamWriter.Write(row.Session);
      StreamWriter.Write(row.Pass);
      // A missing slice is only Guid.Empty with nothing after it; a present slice adds its type id
      // and path, so the item's length depends on this branch.
      if (row.IsBlobSliceIdNull()) StreamWriter.Write(Guid.Empty.ToByteArray());
      else
      {
        StreamWriter.Write(row.BlobSliceId.ToByteArray());
        // The slice's binary type id and path are written inline, so LoadRangeData can recreate
        // the BlobSlice row from this item alone.
        StreamWriter.Write(row.BlobSliceRow.BinaryTypeId);
        StreamWriter.Write(row.BlobSliceRow.Path);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void LoadActivity()
    {
      // Same layout as V32's LoadActivity with the double-scan bool added at the end; this reader
      // and the Activity writers must change together.
      Guid activityId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
      int activityTypeId = StreamReader.ReadInt32();
      double azimuthCenter = StreamReader.ReadDouble();
      double azimuthCenterDeviation = StreamReader.ReadDouble();
      double azimuthRange = StreamReader.ReadDouble();
      double elevationCenter = StreamReader.ReadDouble();
      double elevationCenterDeviation = StreamReader.ReadDouble();
      double elevationRange = StreamReader.ReadDouble();
      double estimatedDistance = StreamReader.ReadDouble();
      bool isTiltCompEnabled = StreamReader.ReadBoolean();
      int modeId = StreamReader.ReadInt32();
      int noOfLinesHorizontal = StreamReader.ReadInt32();
      int noOfLinesVertical = StreamReader.ReadInt32();
      double pictureExposureTime = StreamReader.ReadDouble();
      int pictureHeight = StreamReader.ReadInt32();
      int pictureWidth = StreamReader.ReadInt32();
      Guid pointId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
      double resolutionDistance = StreamReader.ReadDouble();
      double resolutionHorizontal = StreamReader.ReadDouble();
      double resolutionVertical = StreamReader.ReadDouble();
      double targetDiameter = StreamReader.ReadDouble();
      int targetFitTypeId = StreamReader.ReadInt32();
      double targetHeight = StreamReader.ReadDouble();
      string targetId = StreamReader.ReadString();
      double targetOffset = StreamReader.ReadDouble();
      string targetTypeName = StreamReader.ReadString();
      int userFieldOfViewType = StreamReader.ReadInt32();
      int userResolutionType = StreamReader.ReadInt32();
      int pictureWhiteBalance = StreamReader.ReadInt32();
      Guid environmentalCorrectionId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
      // Read last because this version's Save(ActivityRow) appends it after V32's trailing
      // correction Guid.
      bool isDoubleScan = StreamReader.ReadBoolean();
      DataSetScanning.ActivityRow row = Dataset.Activity.NewActivityRow();
      row.ActivityId = activityId;
      row.ActivityTypeId = activityTypeId;
      if (!double.IsNaN(azimuthCenter)) row.AzimuthCenter = azimuthCenter; else row.SetAzimuthCenterNull();
      if (!double.IsNaN(azimuthCenterDeviation)) row.AzimuthCenterDeviation = azimuthCenterDeviation; else row.SetAzimuthCenterDeviationNull();
      if (!double.IsNaN(azimuthRange)) row.AzimuthRange = azimuthRange; else row.SetAzimuthRangeNull();
      if (!double.IsNaN(elevationCenter)) row.ElevationCenter = elevationCenter; else row.SetElevationCenterNull();
      if (!double.IsNaN(elevationCenterDeviation)) row.ElevationCenterDeviation = elevationCenterDeviation; else row.SetElevationCenterDeviationNull();
      if (!double.IsNaN(elevationRange)) row.ElevationRange = elevationRange; else row.SetElevationRangeNull();
      if (!double.IsNaN(estimatedDistance)) row.EstimatedDistance = estimatedDistance; else row.SetEstimatedDistanceNull();
      row.IsTiltCompEnabled = isTiltCompEnabled;
      if (modeId != -1) row.ModeId = modeId; else row.SetModeIdNull();
      if (noOfLinesHorizontal != -1) row.NoOfLinesHorizontal = noOfLinesHorizontal; else row.SetNoOfLinesHorizontalNull();
      if (noOfLinesVertical != -1) row.NoOfLinesVertical = noOfLinesVertical; else row.SetNoOfLinesVerticalNull();
      if (!double.IsNaN(pictureExposureTime)) row.PictureExposureTime = pictureExposureTime; else row.SetPictureExposureTimeNull();
      if (pictureHeight != -1) row.PictureHeight = pictureHeight; else row.SetPictureHeightNull();
      if (pictureWidth != -1) row.PictureWidth = pictureWidth; else row.SetPictureWidthNull();
      if (pointId != Guid.Empty) row.PointId = pointId; else row.SetPointIdNull();
      if (!double.IsNaN(resolutionDistance)) row.ResolutionDistance = resolutionDistance; else row.SetResolutionDistanceNull();
      if (!double.IsNaN(resolutionHorizontal)) row.ResolutionHorizontal = resolutionHorizontal; else row.SetResolutionHorizontalNull();
      if (!double.IsNaN(resolutionVertical)) row.ResolutionVertical = resolutionVertical; else row.SetResolutionVerticalNull();
      if (!double.IsNaN(targetDiameter)) row.TargetDiameter = targetDiameter; else row.SetTargetDiameterNull();
      if (targetFitTypeId != -1) row.TargetFitTypeId = targetFitTypeId; else row.SetTargetFitTypeIdNull();
      if (!double.IsNaN(targetHeight)) row.TargetHeight = targetHeight; else row.SetTargetHeightNull();
      if (targetId != "") row.TargetId = targetId;
      if (!double.IsNaN(targetOffset)) row.TargetOffset = targetOffset; else row.SetTargetOffsetNull();
      if (targetTypeName != "") row.TargetTypeName = targetTypeName;
      if (userFieldOfViewType != -1) row.UserFieldOfViewType = userFieldOfViewType; else row.SetUserFieldOfViewTypeNull();
      if (userResolutionType != -1) row.UserResolutionType = userResolutionType; else row.SetUserResolutionTypeNull();
      if (pictureWhiteBalance != -1) row.PictureWhiteBalance = pictureWhiteBalance; else row.SetPictureWhiteBalanceNull();
      row.EnvironmentalCorrectionId = environmentalCorrectionId;

      // A null flag was saved as false, so it is restored as false, not as null.
      row.DoubleScan = isDoubleScan;
      Dataset.Activity.AddActivityRow(row);
      DataRows.Add(activityId, row);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void LoadResult()
    {
      // Identical to V32's LoadResult up to the correction Guid; the double-scan bool follows it.
      Guid resultId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
      string name = StreamReader.ReadString();
      Guid activityId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
      var activityType = ActivityTypes[StreamReader.ReadInt32()];
      Guid executionContext = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
      string scannerSerialNo = StreamReader.ReadString();
      var setupRow = GetRow<DataSetScanning.SetupRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));
      var resultState = ResultStates[StreamReader.ReadInt32()];
      DateTime started = DateTime.FromBinary(StreamReader.ReadInt64());
      DateTime finished = DateTime.FromBinary(StreamReader.ReadInt64());
      long totalSize = StreamReader.ReadInt64();
      string errorMessage = StreamReader.ReadString();
      double azimuthCenter = StreamReader.ReadDouble();
      double azimuthRange = StreamReader.ReadDouble();
      double elevationCenter = StreamReader.ReadDouble();
      double elevationRange = StreamReader.ReadDouble();
      int noOfLinesHorizontal = StreamReader.ReadInt32();
      int noOfLinesVertical = StreamReader.ReadInt32();
      var coordinateRow = GetRow<DataSetScanning.CoordinateRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));
      int numReturns = StreamReader.ReadInt32();
      int numScannedLines = StreamReader.ReadInt32();
      int numInvalidTiltLines = StreamReader.ReadInt32();
      bool compensatorState = StreamReader.ReadBoolean();
      int scanModeTypeId = StreamReader.ReadInt32();
      int scanModeType = ScanModeTypes[scanModeTypeId].ScanModeTypeId;
      int numberOfBackScanLines = StreamReader.ReadInt32();
      int scanQuality = StreamReader.ReadInt32();
      bool upsideDown = StreamReader.ReadBoolean();
      string scannerHardwareRevision = StreamReader.ReadString();
      Guid environmentalCorrectionId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
      bool doubleScan = StreamReader.ReadBoolean();
      // doubleScan fills the last AddResultRow argument, where V32 passes false.
      DataSetScanning.ResultRow row = Dataset.Result.AddResultRow(resultId, name, activityId, activityType, executionContext, scannerSerialNo, setupRow, resultState,
        started, finished, totalSize, errorMessage, azimuthCenter, azimuthRange, elevationCenter, elevationRange,
        noOfLinesHorizontal, noOfLinesVertical, coordinateRow, numReturns, numScannedLines, numInvalidTiltLines, compensatorState, scanModeType, numberOfBackScanLines, scanQuality,
        upsideDown, scannerHardwareRevision, null, doubleScan);

      row.EnvironmentalCorrectionId = environmentalCorrectionId;
      DataRows.Add(resultId, row);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void LoadRangeData()
    {
      // GetRow resolves the owning result from the Guid written first in the item.
      DataSetScanning.ResultRow resultRow = GetRow<DataSetScanning.ResultRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));
      int dataIndex = StreamReader.ReadInt32();
      int session = StreamReader.ReadInt32();
      short pass = StreamReader.ReadInt16();
      Guid blobSliceId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
      DataSetScanning.BlobSliceRow blobSliceRow = null;
      // The type index and path follow only a non-empty Guid; reading them for Guid.Empty would
      // consume the next item's bytes.
      if (Guid.Empty != blobSliceId)
      {
        // The stored int is resolved through BinaryTypes into the type row that the new BlobSlice
        // row references.
        var binaryTypeRow = BinaryTypes[StreamReader.ReadInt32()];
        string path = StreamReader.ReadString();
        // Each range-data item that carries a slice adds a new BlobSlice row.
        blobSliceRow = Dataset.BlobSlice.AddBlobSliceRow(blobSliceId, binaryTypeRow, path);
      }
      // blobSliceRow stays null when no slice was stored and is passed to AddRangeDataRow as null.
      Dataset.RangeData.AddRangeDataRow(resultRow, dataIndex, blobSliceRow, session, pass);
    }

    #endregion
  }
}
