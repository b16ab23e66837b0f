/*
 * Reads and writes picture and activity records in a layout that builds on the
 * DataSetScanningSerializerV12 one, and inherits the other record kinds. Pictures gain three
 * colour-gain doubles between CameraPixelSize and the optional blob slice. Activity records hold
 * many nullable columns, but the binary fields have fixed types, so each null is stored as a
 * sentinel: NaN for doubles, -1 for integers, Guid.Empty for the point GUID and an empty string
 * for the two text columns. Save turns nulls into sentinels and LoadActivity turns sentinels back
 * into nulls, so both must agree field by field and in the same order.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace Alrinor.Scanning.Data
{
    /// <summary>
    /// Overrides the picture and activity records. Setup and result records come from the base
    /// classes.
    /// </summary>
    public class DataSetScanningSerializerV13 : DataSetScanningSerializerV12
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataSetScanningSerializerV13(DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter)
            : base(dataset, streamReader, streamWriter)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void LoadPicture()
        {
            // As in DataSetScanningSerializerV10, the picture body starts with its result GUID.
            // The tag that Save writes is not read here.
            Guid resultId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            DataSetScanning.ResultRow resultRow = GetRow<DataSetScanning.ResultRow>(resultId);
            int pictureIndex = StreamReader.ReadInt32();
            long timestamp = StreamReader.ReadInt64();
            double centerAz = StreamReader.ReadDouble();
            double centerEl = StreamReader.ReadDouble();
            double exposureTime = StreamReader.ReadDouble();
            int imageWidth = StreamReader.ReadInt32();
            int imageHeight = StreamReader.ReadInt32();
            int captureFace = StreamReader.ReadInt32();
            string name = StreamReader.ReadString();
            bool isCompressed = StreamReader.ReadBoolean();
            double locationEasting = StreamReader.ReadDouble();
            double locationNorthing = StreamReader.ReadDouble();
            double locationHeight = StreamReader.ReadDouble();
            double rotationOmega = StreamReader.ReadDouble();
            double rotationPhi = StreamReader.ReadDouble();
            double rotationKappa = StreamReader.ReadDouble();
            double cameraPrincipalPointX = StreamReader.ReadDouble();
            double cameraPrincipalPointY = StreamReader.ReadDouble();
            double cameraFocalLength = StreamReader.ReadDouble();
            double cameraPixelSize = StreamReader.ReadDouble();
            // The three gains are read right after CameraPixelSize. DataSetScanningSerializerV10
            // instead fixes them at 1.0 and reads the blob slice GUID at this point, so a stream
            // only reads correctly with the class whose layout wrote it.
            double gainRed = StreamReader.ReadDouble();
            double gainGreen = StreamReader.ReadDouble();
            double gainBlue = StreamReader.ReadDouble();

            // Guid.Empty again marks a picture without a blob slice. The binary type and path
            // follow only when the GUID is not empty.
            Guid blobSliceId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            DataSetScanning.BlobSliceRow blobSlice = null;
            if (Guid.Empty != blobSliceId)
            {
                DataSetScanning.BinaryTypeRow binaryType = BinaryTypes[StreamReader.ReadInt32()];
                string path = StreamReader.ReadString();

                blobSlice = Dataset.BlobSlice.AddBlobSliceRow(blobSliceId, binaryType, path);
            }

            Dataset.Picture.AddPictureRow(resultRow, pictureIndex, timestamp, centerAz, centerEl, exposureTime, blobSlice, imageWidth,
                imageHeight, captureFace, name, isCompressed, locationEasting, locationNorthing, locationHeight, rotationOmega,
                rotationPhi, rotationKappa, cameraPrincipalPointX, cameraPrincipalPointY, cameraFocalLength, cameraPixelSize,
                gainRed, gainGreen, gainBlue, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Save(DataSetScanning.PictureRow row)
        {
            // The field order must mirror LoadPicture, including the gains before the blob slice
            // GUID.
            StreamWriter.Write((byte)ItemType.PICTURE);
            StreamWriter.Write(row.ResultId.ToByteArray());
            StreamWriter.Write(row.PictureIndex);
            StreamWriter.Write(row.Timestamp);
            StreamWriter.Write(row.CenterAz);
            StreamWriter.Write(row.CenterEl);
            StreamWriter.Write(row.ExposureTime);
            StreamWriter.Write(row.ImageWidth);
            StreamWriter.Write(row.ImageHeight);
            StreamWriter.Write(row.CaptureFace);
            StreamWriter.Write(row.Name);
            StreamWriter.Write(row.IsCompressed);
            StreamWriter.Write(row.LocationEasting);
            StreamWriter.Write(row.LocationNorthing);
            StreamWriter.Write(row.LocationHeight);
            StreamWriter.Write(row.RotatonOmega);
            StreamWriter.Write(row.RotationPhi);
            StreamWriter.Write(row.RotationKappa);
            StreamWriter.Write(row.CameraPrincipalPointX);
            StreamWriter.Write(row.CameraPrincipalPointY);
            StreamWriter.Write(row.CameraFocalLength);
            StreamWriter.Write(row.CameraPixelSize);
            // The gains are written at the position where LoadPicture reads them, with no null
            // sentinel.
            StreamWriter.Write(row.GainRed);
            StreamWriter.Write(row.GainGreen);
            StreamWriter.Write(row.GainBlue);
            // A missing blob slice is written as Guid.Empty alone.
            if (row.IsBlobSliceIdNull())
            {
                StreamWriter.Write(Guid.Empty.ToByteArray());
            }
            else
            {
                StreamWriter.Write(row.BlobSliceId.ToByteArray());
                StreamWriter.Write(row.BlobSliceRow.BinaryTypeId);
                StreamWriter.Write(row.BlobSliceRow.Path);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void LoadActivity()
        {
            // The activity GUID is both the row's id and its key in DataRows.
            Guid activityId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            // Unlike result records, the activity type is kept as a raw integer and stored on the
            // row without a lookup table.
            int activityTypeId = StreamReader.ReadInt32();
            double azimuthCenter = StreamReader.ReadDouble();
            double azimuthCenterDeviation = StreamReader.ReadDouble();
            double azimuthRange = StreamReader.ReadDouble();
            double elevationCenter = StreamReader.ReadDouble();
            double elevationCenterDeviation = StreamReader.ReadDouble();
            double elevationRange = StreamReader.ReadDouble();
            double estimatedDistance = StreamReader.ReadDouble();
            // Tilt compensation is a plain bool with no null sentinel. Save writes false for a
            // null column, so a null value reloads as false.
            bool tiltCompEnabled = StreamReader.ReadBoolean();
            int modeId = StreamReader.ReadInt32();
            int numLinesHor = StreamReader.ReadInt32();
            int numLinesVer = StreamReader.ReadInt32();
            double pictureExposureTime = StreamReader.ReadDouble();
            int pictureHeight = StreamReader.ReadInt32();
            int pictureWidth = StreamReader.ReadInt32();
            Guid pointId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            double resolutionDistance = StreamReader.ReadDouble();
            double resolutionHor = StreamReader.ReadDouble();
            double resolutionVer = StreamReader.ReadDouble();
            double targetDiameter = StreamReader.ReadDouble();
            int targetFitTypeId = StreamReader.ReadInt32();
            double targetHeight = StreamReader.ReadDouble();
            string targetId = StreamReader.ReadString();
            double targetOffset = StreamReader.ReadDouble();
            string targetTypeName = StreamReader.ReadString();
            int userFieldOfViewTypeId = StreamReader.ReadInt32();
            int userResolutionTypeId = StreamReader.ReadInt32();
            // This is the last field read, and it must match the last field Save writes. A new
            // field has to be added at the same position on both sides.
            int pictureWhiteBalance = StreamReader.ReadInt32();

            // The row is built detached with NewActivityRow, then each column is set or nulled,
            // and only after that is the row inserted with AddActivityRow.
            DataSetScanning.ActivityRow activityRow = Dataset.Activity.NewActivityRow();
            activityRow.ActivityId = activityId;
            activityRow.ActivityTypeId = activityTypeId;
            // NaN marks a null double. double.IsNaN is needed because NaN compares unequal to
            // every value, itself included, so an equality test against double.NaN would never
            // match. For example, a null AzimuthCenter is saved as NaN and comes back through
            // SetAzimuthCenterNull.
            if (!double.IsNaN(azimuthCenter))
            {
                activityRow.AzimuthCenter = azimuthCenter;
            }
            else
            {
                activityRow.SetAzimuthCenterNull();
            }
            if (!double.IsNaN(azimuthCenterDeviation))
            {
                activityRow.AzimuthCenterDeviation = azimuthCenterDeviation;
            }
            else
            {
                activityRow.SetAzimuthCenterDeviationNull();
            }
            if (!double.IsNaN(azimuthRange))
            {
                activityRow.AzimuthRange = azimuthRange;
            }
            else
            {
                activityRow.SetAzimuthRangeNull();
            }
            if (!double.IsNaN(elevationCenter))
            {
                activityRow.ElevationCenter = elevationCenter;
            }
            else
            {
                activityRow.SetElevationCenterNull();
            }
            if (!double.IsNaN(elevationCenterDeviation))
            {
                activityRow.ElevationCenterDeviation = elevationCenterDeviation;
            }
            else
            {
                activityRow.SetElevationCenterDeviationNull();
            }
            if (!double.IsNaN(elevationRange))
            {
                activityRow.ElevationRange = elevationRange;
            }
            else
            {
                activityRow.SetElevationRangeNull();
            }
            if (!double.IsNaN(estimatedDistance))
            {
                activityRow.EstimatedDistance = estimatedDistance;
            }
            else
            {
                activityRow.SetEstimatedDistanceNull();
            }
            activityRow.IsTiltCompEnabled = tiltCompEnabled;
            // -1 marks a null integer. A stored value of -1 cannot be told apart from null: ModeId
            // -1 is saved as -1 and reloaded through SetModeIdNull.
            if (modeId != -1)
            {
                activityRow.ModeId = modeId;
            }
            else
            {
                activityRow.SetModeIdNull();
            }
            if (numLinesHor != -1)
            {
                activityRow.NoOfLinesHorizontal = numLinesHor;
            }
            else
            {
                activityRow.SetNoOfLinesHorizontalNull();
            }
            if (numLinesVer != -1)
            {
                activityRow.NoOfLinesVertical = numLinesVer;
            }
            else
            {
                activityRow.SetNoOfLinesVerticalNull();
            }
            // The same NaN rule as the angle fields applies to the picture exposure time.
            if (!double.IsNaN(pictureExposureTime))
            {
                activityRow.PictureExposureTime = pictureExposureTime;
            }
            else
            {
                activityRow.SetPictureExposureTimeNull();
            }
            if (pictureHeight != -1)
            {
                activityRow.PictureHeight = pictureHeight;
            }
            else
            {
                activityRow.SetPictureHeightNull();
            }
            if (pictureWidth != -1)
            {
                activityRow.PictureWidth = pictureWidth;
            }
            else
            {
                activityRow.SetPictureWidthNull();
            }
            // Guid.Empty marks a missing point reference.
            if (pointId != Guid.Empty)
            {
                activityRow.PointId = pointId;
            }
            else
            {
                activityRow.SetPointIdNull();
            }
            if (!double.IsNaN(resolutionDistance))
            {
                activityRow.ResolutionDistance = resolutionDistance;
            }
            else
            {
                activityRow.SetResolutionDistanceNull();
            }
            if (!double.IsNaN(resolutionHor))
            {
                activityRow.ResolutionHorizontal = resolutionHor;
            }
            else
            {
                activityRow.SetResolutionHorizontalNull();
            }
            if (!double.IsNaN(resolutionVer))
            {
                activityRow.ResolutionVertical = resolutionVer;
            }
            else
            {
                activityRow.SetResolutionVerticalNull();
            }
            if (!double.IsNaN(targetDiameter))
            {
                activityRow.TargetDiameter = targetDiameter;
            }
            else
            {
                activityRow.SetTargetDiameterNull();
            }
            if (targetFitTypeId != -1)
            {
                activityRow.TargetFitTypeId = targetFitTypeId;
            }
            else
            {
                activityRow.SetTargetFitTypeIdNull();
            }
            if (!double.IsNaN(targetHeight))
            {
                activityRow.TargetHeight = targetHeight;
            }
            else
            {
                activityRow.SetTargetHeightNull();
            }
            // An empty string stands for a null TargetId. The column is left as NewActivityRow
            // produced it, not explicitly nulled, so a TargetId that really was empty also comes
            // back unset.
            if (targetId != "")
            {
                activityRow.TargetId = targetId;
            }
            if (!double.IsNaN(targetOffset))
            {
                activityRow.TargetOffset = targetOffset;
            }
            else
            {
                activityRow.SetTargetOffsetNull();
            }
            // TargetTypeName follows the same empty-string handling as TargetId.
            if (targetTypeName != "")
            {
                activityRow.TargetTypeName = targetTypeName;
            }
            if (userFieldOfViewTypeId != -1)
            {
                activityRow.UserFieldOfViewType = userFieldOfViewTypeId;
            }
            else
            {
                activityRow.SetUserFieldOfViewTypeNull();
            }
            if (userResolutionTypeId != -1)
            {
                activityRow.UserResolutionType = userResolutionTypeId;
            }
            else
            {
                activityRow.SetUserResolutionTypeNull();
            }
            if (pictureWhiteBalance != -1)
            {
                activityRow.PictureWhiteBalance = pictureWhiteBalance;
            }
            else
            {
                activityRow.SetPictureWhiteBalanceNull();
            }
            // The row joins the table only after all columns are set, and is then registered in
            // DataRows under its GUID.
            Dataset.Activity.AddActivityRow(activityRow);
            DataRows.Add(activityId, activityRow);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Save(DataSetScanning.ActivityRow row)
        {
            // Each nullable column is written as its sentinel when null, in exactly the order
            // LoadActivity reads.
            StreamWriter.Write((byte)ItemType.ACTIVITY);
            StreamWriter.Write(row.ActivityId.ToByteArray());
            StreamWriter.Write(row.ActivityTypeId);
            // Null doubles are written as double.NaN.
            StreamWriter.Write(row.IsAzimuthCenterNull() ? double.NaN : row.AzimuthCenter);
            StreamWriter.Write(row.IsAzimuthCenterDeviationNull() ? double.NaN : row.AzimuthCenterDeviation);
            StreamWriter.Write(row.IsAzimuthRangeNull() ? double.NaN : row.AzimuthRange);
            StreamWriter.Write(row.IsElevationCenterNull() ? double.NaN : row.ElevationCenter);
            StreamWriter.Write(row.IsElevationCenterDeviationNull() ? double.NaN : row.ElevationCenterDeviation);
            StreamWriter.Write(row.IsElevationRangeNull() ? double.NaN : row.ElevationRange);
            StreamWriter.Write(row.IsEstimatedDistanceNull() ? double.NaN : row.EstimatedDistance);
            // A null IsTiltCompEnabled is written as false. The null check comes first, so the
            // property is read only when the column holds a value.
            StreamWriter.Write(!row.IsIsTiltCompEnabledNull() && row.IsTiltCompEnabled);
            // Null integers are written as -1.
            StreamWriter.Write(row.IsModeIdNull() ? -1 : row.ModeId);
            StreamWriter.Write(row.IsNoOfLinesHorizontalNull() ? -1 : row.NoOfLinesHorizontal);
            StreamWriter.Write(row.IsNoOfLinesVerticalNull() ? -1 : row.NoOfLinesVertical);
            StreamWriter.Write(row.IsPictureExposureTimeNull() ? double.NaN : row.PictureExposureTime);
            StreamWriter.Write(row.IsPictureHeightNull() ? -1 : row.PictureHeight);
            StreamWriter.Write(row.IsPictureWidthNull() ? -1 : row.PictureWidth);
            // A null PointId is written as Guid.Empty, so the GUID field keeps its fixed length.
            StreamWriter.Write(row.IsPointIdNull() ? Guid.Empty.ToByteArray() : row.PointId.ToByteArray());
            StreamWriter.Write(row.IsResolutionDistanceNull() ? double.NaN : row.ResolutionDistance);
            StreamWriter.Write(row.IsResolutionHorizontalNull() ? double.NaN : row.ResolutionHorizontal);
            StreamWriter.Write(row.IsResolutionVerticalNull() ? double.NaN : row.ResolutionVertical);
            StreamWriter.Write(row.IsTargetDiameterNull() ? double.NaN : row.TargetDiameter);
            StreamWriter.Write(row.IsTargetFitTypeIdNull() ? -1 : row.TargetFitTypeId);
            StreamWriter.Write(row.IsTargetHeightNull() ? double.NaN : row.TargetHeight);
            // Null strings are written as empty strings, which BinaryWriter stores as a
            // zero-length string.
            StreamWriter.Write(row.IsTargetIdNull() ? "" : row.TargetId);
            StreamWriter.Write(row.IsTargetOffsetNull() ? double.NaN : row.TargetOffset);
            StreamWriter.Write(row.IsTargetTypeNameNull() ? "" : row.TargetTypeName);
            StreamWriter.Write(row.IsUserFieldOfViewTypeNull() ? -1 : row.UserFieldOfViewType);
            StreamWriter.Write(row.IsUserResolutionTypeNull() ? -1 : row.UserResolutionType);
            // This is the last field of the record and must stay in step with the final read in
            // LoadActivity.
            StreamWriter.Write(row.IsPictureWhiteBalanceNull() ? -1 : row.PictureWhiteBalance);
        }
    }
}
