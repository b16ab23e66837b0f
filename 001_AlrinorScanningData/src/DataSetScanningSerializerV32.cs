/*
 * Adds environmental-correction records to the binary dataset format on top of the V31 serializer,
 * and links activities and results to them. Save lets the base class write its items first, then
 * appends one ENVIRONMENTALCORRECTION item per row, each closed by SeparatorMagic. On load,
 * LoadTable hands that item type to LoadEnvironmentalCorrection after the base has handled the
 * types it knows. The Activity and Result writers each append a 16-byte correction Guid after the
 * base fields. LoadActivity and LoadResult replace the base readers rather than extend them, so
 * they can read that Guid last. Every Load method must consume bytes in the same order and width
 * the matching Save wrote them, or all later items in the stream are misread.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
namespace Alrinor.Scanning.Data
{
  public class DataSetScanningSerializerV32 : DataSetScanningSerializerV31
  {
    #region Constructors

    [MethodImpl(MethodImplOptions.NoInlining)]
    public DataSetScanningSerializerV32(DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter)
      : base(dataset, streamReader, streamWriter)
    {
    }

    #endregion

    #region Region for private/internal/public methods

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void LoadTable(DataSetScanningSerializerV1.ItemType itemType)
    {
      // The base switch runs first, so item types from earlier versions are still handled; this
      // switch only adds the environmental-correction case and ignores every other type.
      base.LoadTable(itemType);
      switch (itemType)
      {
        case DataSetScanningSerializerV1.ItemType.ENVIRONMENTALCORRECTION:
          // The item-type byte has already been consumed before LoadTable is reached, so the
          // reader is positioned at the correction's Guid.
          LoadEnvironmentalCorrection();
        break;

      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Save()
    {
      // Correction items are written after everything the base writes; if EnvironmentalCorrection
      // has no rows, nothing extra is written.
      base.Save();
      foreach (var environmentalcorrection in Dataset.EnvironmentalCorrection)
      {
        Save(environmentalcorrection);
        // Save(row) writes no separator itself, so fields an override appends, as V33 does, still
        // land before this separator.
        StreamWriter.Write(SeparatorMagic);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void Save(DataSetScanning.EnvironmentalCorrectionRow row)
    {
      // The leading type byte is what routes the item to LoadEnvironmentalCorrection; the fields
      // after it must keep the order that method reads them: Guid, temperature, pressure, ground
      // height, user-defined correction, atmospheric correction.
      StreamWriter.Write((byte)DataSetScanningSerializerV1.ItemType.ENVIRONMENTALCORRECTION);
      // A Guid is always written as exactly 16 bytes, which is why the reader takes ReadBytes(Const.LengthGuid).
      StreamWriter.Write(row.EnvironmentalCorrectionId.ToByteArray());
      StreamWriter.Write(row.Temperature);
      StreamWriter.Write(row.Pressure);
      StreamWriter.Write(row.GroundHeight);
      StreamWriter.Write(row.UserDefCorrection);
      StreamWriter.Write(row.AtmosphericCorrection);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void LoadEnvironmentalCorrection()
    {
      // Mirrors Save(EnvironmentalCorrectionRow) without the type byte: 16 Guid bytes, then five
      // doubles.
      Guid environmentalCorrectionId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
      double temperature = StreamReader.ReadDouble();
      double pressure = StreamReader.ReadDouble();
      double groundHeight = StreamReader.ReadDouble();
      double userDefCorrection = StreamReader.ReadDouble();
      double atmosphericCorrection = StreamReader.ReadDouble();
      // This layout carries no geometric correction, so 0 is passed in the argument where V33
      // passes the value it reads; both versions pass false last.
      Dataset.EnvironmentalCorrection.AddEnvironmentalCorrectionRow(environmentalCorrectionId, temperature, pressure, groundHeight, userDefCorrection, atmosphericCorrection, 0, false);
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void Save(DataSetScanning.ResultRow row)
    {
      base.Save(row);
      // A missing correction is written as Guid.Empty, so the field is 16 bytes wide in every case
      // and LoadResult can read it without a flag; it follows all base fields, which is why
      // LoadResult reads it last.
      StreamWriter.Write(row.IsEnvironmentalCorrectionIdNull() ? Guid.Empty.ToByteArray() : row.EnvironmentalCorrectionId.ToByteArray());
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void Save(DataSetScanning.ActivityRow row)
    {
      base.Save(row);
      // Same trailing 16-byte encoding as for results; LoadActivity reads it directly after
      // pictureWhiteBalance.
      StreamWriter.Write(row.IsEnvironmentalCorrectionIdNull() ? Guid.Empty.ToByteArray() : row.EnvironmentalCorrectionId.ToByteArray());
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void LoadActivity()
    {
      // Fields are read in a fixed order; values equal to a sentinel (NaN for doubles, -1 for
      // ints, Guid.Empty for the point id) are stored as null further down.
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
      // NewActivityRow gives a detached row, so every column can be set or nulled before
      // AddActivityRow inserts it.
      DataSetScanning.ActivityRow row = Dataset.Activity.NewActivityRow();
      row.ActivityId = activityId;
      row.ActivityTypeId = activityTypeId;
      // Example: a stored NaN leaves AzimuthCenter null, while 12.5 sets it to 12.5; every double
      // column below uses the same test.
      if (!double.IsNaN(azimuthCenter)) row.AzimuthCenter = azimuthCenter; else row.SetAzimuthCenterNull();
      if (!double.IsNaN(azimuthCenterDeviation)) row.AzimuthCenterDeviation = azimuthCenterDeviation; else row.SetAzimuthCenterDeviationNull();
      if (!double.IsNaN(azimuthRange)) row.AzimuthRange = azimuthRange; else row.SetAzimuthRangeNull();
      if (!double.IsNaN(elevationCenter)) row.ElevationCenter = elevationCenter; else row.SetElevationCenterNull();
      if (!double.IsNaN(elevationCenterDeviation)) row.ElevationCenterDeviation = elevationCenterDeviation; else row.SetElevationCenterDeviationNull();
      if (!double.IsNaN(elevationRange)) row.ElevationRange = elevationRange; else row.SetElevationRangeNull();
      if (!double.IsNaN(estimatedDistance)) row.EstimatedDistance = estimatedDistance; else row.SetEstimatedDistanceNull();
      row.IsTiltCompEnabled = isTiltCompEnabled;
      // For integer columns -1 means null, so a mode id of -1 becomes null while 0 is kept as the
      // value 0.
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
      // An empty string is not nulled explicitly; the column simply keeps the new row's default.
      if (targetId != "") row.TargetId = targetId;
      if (!double.IsNaN(targetOffset)) row.TargetOffset = targetOffset; else row.SetTargetOffsetNull();
      if (targetTypeName != "") row.TargetTypeName = targetTypeName;
      if (userFieldOfViewType != -1) row.UserFieldOfViewType = userFieldOfViewType; else row.SetUserFieldOfViewTypeNull();
      if (userResolutionType != -1) row.UserResolutionType = userResolutionType; else row.SetUserResolutionTypeNull();
      if (pictureWhiteBalance != -1) row.PictureWhiteBalance = pictureWhiteBalance; else row.SetPictureWhiteBalanceNull();
      row.EnvironmentalCorrectionId = environmentalCorrectionId;

      Dataset.Activity.AddActivityRow(row);
      DataRows.Add(activityId, row);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void LoadResult()
    {
      // Lookup fields arrive as an int key or a Guid and are resolved right away, so the
      // referenced activity type, result state, setup and coordinate entries must be resolvable
      // when the result is read.
      Guid resultId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
      string name = StreamReader.ReadString();
      Guid activityId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
      var activityType = ActivityTypes[StreamReader.ReadInt32()];
      Guid executionContext = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
      string scannerSerialNo = StreamReader.ReadString();
      var setupRow = GetRow<DataSetScanning.SetupRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));
      var resultState = ResultStates[StreamReader.ReadInt32()];
      // DateTime.FromBinary decodes the 64-bit value, including the DateTimeKind it encodes.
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
      // The stored int is a key into ScanModeTypes, and the row gets that entry's ScanModeTypeId,
      // not the raw key.
      int scanModeType = ScanModeTypes[scanModeTypeId].ScanModeTypeId;
      int numberOfBackScanLines = StreamReader.ReadInt32();
      int scanQuality = StreamReader.ReadInt32();
      bool upsideDown = StreamReader.ReadBoolean();
      string scannerHardwareRevision = StreamReader.ReadString();
      Guid environmentalCorrectionId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
      // The last two arguments are null and false; V34 replaces this false with the double-scan
      // flag it reads.
      DataSetScanning.ResultRow row = Dataset.Result.AddResultRow(resultId, name, activityId, activityType, executionContext, scannerSerialNo, setupRow, resultState,
        started, finished, totalSize, errorMessage, azimuthCenter, azimuthRange, elevationCenter, elevationRange,
        noOfLinesHorizontal, noOfLinesVertical, coordinateRow, numReturns, numScannedLines, numInvalidTiltLines, compensatorState, scanModeType, numberOfBackScanLines, scanQuality,
        upsideDown, scannerHardwareRevision, null, false);
      
      // The correction id is not an AddResultRow parameter, so it is set on the row after
      // insertion.
      row.EnvironmentalCorrectionId = environmentalCorrectionId;
      DataRows.Add(resultId, row);
    }
    #endregion
  }
}
