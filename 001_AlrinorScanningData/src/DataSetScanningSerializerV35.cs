/*
 * Reads and writes a scanning dataset as a stream of binary records. This class adds six record
 * kinds of its own and extra trailing fields on activity, project, setup and environmental
 * correction records. LoadTable receives an item type, lets the base handle it, and then sends the
 * new kinds to their loaders. Loaders that point at other records resolve the ids through GetRow,
 * so the referenced records must come earlier in the stream; loaders that register their row in
 * DataRows make it resolvable for later records. After everything is loaded, thumbnail references
 * are checked as a whole. Saving writes the base records first, then the rows of each new table,
 * each row starting with its item-type byte and followed by SeparatorMagic.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace Alrinor.Scanning.Data
{
    /// <summary>
    /// The Save overrides call the base version first and then append this layer's fields. The Load
    /// overrides read the whole record themselves, base fields included. A field added on one side
    /// must therefore be added at the same position on the other, or every later field is misread.
    /// </summary>
    public class DataSetScanningSerializerV35 : DataSetScanningSerializerV34
    {
        /// <summary>
        /// Only forwards the dataset and both stream ends to the base; Dataset, StreamReader,
        /// StreamWriter, DataRows and the lookup tables used below are all inherited.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataSetScanningSerializerV35(DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter)
            : base(dataset, streamReader, streamWriter)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Load()
        {
            // The base reads every record before validation runs, so a thumbnail that appears
            // after the project, setup, tag or bundle pointing to it still counts.
            base.Load();

            // Throws ArgumentException on the first dangling thumbnail id, leaving the dataset
            // holding whatever rows were already added.
            ValidateThumbnails();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void LoadTable(ItemType itemType)
        {
            // The base handler runs for every item type first. The switch only adds work for the
            // six kinds handled here, and any other value falls through with no further action.
            base.LoadTable(itemType);

            switch (itemType)
            {
                case ItemType.LWPODATA: LoadLwpoData(); break;
                case ItemType.TAG: LoadTag(); break;
                case ItemType.LINK: LoadLink(); break;
                case ItemType.BUNDLE: LoadBundle(); break;
                case ItemType.SETUPPOSE: LoadSetupPose(); break;
                case ItemType.THUMBNAIL: LoadThumbnail(); break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Save()
        {
            // Order on load matters here: LoadLink finds its bundle with FindByBundleId on the
            // table, so bundles are written before links. Tags refer to thumbnails only by plain
            // Guid, so thumbnails can safely be written last.
            base.Save();

            foreach (DataSetScanning.LwpoDataRow row in Dataset.LwpoData)
            {
                Save(row);
                StreamWriter.Write(SeparatorMagic);
            }

            foreach (DataSetScanning.TagRow tag in Dataset.Tag)
            {
                Save(tag);
                StreamWriter.Write(SeparatorMagic);
            }

            foreach (DataSetScanning.BundleRow bundle in Dataset.Bundle)
            {
                Save(bundle);
                StreamWriter.Write(SeparatorMagic);
            }

            foreach (DataSetScanning.LinkRow link in Dataset.Link)
            {
                Save(link);
                StreamWriter.Write(SeparatorMagic);
            }

            foreach (DataSetScanning.SetupPoseRow setupPose in Dataset.SetupPose)
            {
                Save(setupPose);
                StreamWriter.Write(SeparatorMagic);
            }

            foreach (DataSetScanning.ThumbnailRow row in Dataset.Thumbnail)
            {
                Save(row);
                StreamWriter.Write(SeparatorMagic);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void LoadLwpoData()
        {
            // The result must already be registered in DataRows by an earlier record; crc32 is
            // stored as read, without being checked against any data here.
            DataSetScanning.ResultRow resultRow = GetRow<DataSetScanning.ResultRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));
            int lwpoTypeId = StreamReader.ReadInt32();
            uint crc32 = StreamReader.ReadUInt32();

            // Guid.Empty marks a record with no blob slice; only a non-empty id is followed by a
            // binary type key and a path, matching Save(LwpoDataRow).
            var blobSliceId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            DataSetScanning.BlobSliceRow blobSliceRow = null;
            if (Guid.Empty != blobSliceId)
            {
                // The int read is the key into BinaryTypes that Save wrote from
                // BlobSliceRow.BinaryTypeId; a new BlobSlice row is created for each record rather
                // than looked up.
                DataSetScanning.BinaryTypeRow binaryTypeRow = BinaryTypes[StreamReader.ReadInt32()];
                string path = StreamReader.ReadString();

                blobSliceRow = Dataset.BlobSlice.AddBlobSliceRow(blobSliceId, binaryTypeRow, path);
            }

            // Lwpo data rows are not put into DataRows, so no later record can resolve one through
            // GetRow.
            Dataset.LwpoData.AddLwpoDataRow(resultRow, lwpoTypeId, blobSliceRow, crc32);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void LoadTag()
        {
            Guid tagId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));

            Guid projectId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            // The project is resolved through GetRow, so the project record must come before the
            // tag in the stream.
            DataSetScanning.ProjectRow projectRow = GetRow<DataSetScanning.ProjectRow>(projectId);

            // Guid.Empty stands for a tag without a setup and becomes a null setup row; Save
            // writes Guid.Empty when SetupRow is null, so the round trip keeps the absence.
            var setupId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            DataSetScanning.SetupRow setupRow = null;
            if (Guid.Empty != setupId)
            {
                setupRow = GetRow<DataSetScanning.SetupRow>(setupId);
            }

            string name = StreamReader.ReadString();
            string description = StreamReader.ReadString();
            var created = DateTime.FromBinary(StreamReader.ReadInt64());
            uint modificationIndex = StreamReader.ReadUInt32();
            // The three coordinates are always present in the record whatever hasPosition holds;
            // the flag is stored beside them and is not used to skip them.
            bool hasPosition = StreamReader.ReadBoolean();

            double posX = StreamReader.ReadDouble();
            double posY = StreamReader.ReadDouble();
            double posZ = StreamReader.ReadDouble();

            // The thumbnail id is kept as a plain Guid instead of being resolved, so the thumbnail
            // record may come later; ValidateThumbnails checks it after the whole load.
            var thumbnailId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            string mimeType = StreamReader.ReadString();
            string filename = StreamReader.ReadString();

            // Same empty-Guid blob slice convention as LoadLwpoData, written by Save(TagRow) from
            // BlobSliceRow.
            var blobSliceId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            DataSetScanning.BlobSliceRow blobSliceRow = null;
            if (Guid.Empty != blobSliceId)
            {
                var binaryTypeRow = BinaryTypes[StreamReader.ReadInt32()];
                string path = StreamReader.ReadString();

                blobSliceRow = Dataset.BlobSlice.AddBlobSliceRow(blobSliceId, binaryTypeRow, path);
            }

            DataSetScanning.TagRow row = Dataset.Tag.AddTagRow(tagId, projectRow, setupRow, name, description, created, modificationIndex, hasPosition, posX, posY, posZ, thumbnailId, mimeType, filename, blobSliceRow);
            // Registered by tag id so later records can resolve the tag through GetRow.
            DataRows.Add(tagId, row);
        }

        /// <summary>
        /// Verify the 1-0 project-thumbnail, setup-thumbnail, tag-thumbnail and bundle-thumbnail relationships.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ValidateThumbnails()
        {
            foreach (DataSetScanning.ProjectRow projectRow in Dataset.Project)
            {
                // A thumbnail id that is null or Guid.Empty means no thumbnail, which is the zero
                // side of the relationship. Any other value must match an existing Thumbnail row.
                if (!projectRow.IsThumbnailIdNull() && Guid.Empty != projectRow.ThumbnailId)
                {
                    DataSetScanning.ThumbnailRow thumbnailRow = Dataset.Thumbnail.FindByThumbnailId(projectRow.ThumbnailId);
                    if (thumbnailRow == null)
                    {
                        throw new ArgumentException("Project thumbnail not found");
                    }
                }
            }

            foreach (DataSetScanning.SetupRow setupRow in Dataset.Setup)
            {
                if (!setupRow.IsThumbnailIdNull() && Guid.Empty != setupRow.ThumbnailId)
                {
                    DataSetScanning.ThumbnailRow thumbnailRow = Dataset.Thumbnail.FindByThumbnailId(setupRow.ThumbnailId);
                    if (thumbnailRow == null)
                    {
                        throw new ArgumentException("Setup thumbnail not found");
                    }
                }
            }

            foreach (DataSetScanning.TagRow tagRow in Dataset.Tag)
            {
                if (!tagRow.IsThumbnailIdNull() && Guid.Empty != tagRow.ThumbnailId)
                {
                    DataSetScanning.ThumbnailRow thumbnailRow = Dataset.Thumbnail.FindByThumbnailId(tagRow.ThumbnailId);
                    if (thumbnailRow == null)
                    {
                        throw new ArgumentException("Tag thumbnail not found");
                    }
                }
            }

            // Each loop throws at once, so the message names only the first table with a missing
            // thumbnail, checked in the order projects, setups, tags, bundles.
            foreach (DataSetScanning.BundleRow bundleRow in Dataset.Bundle)
            {
                if (!bundleRow.IsThumbnailIdNull() && Guid.Empty != bundleRow.ThumbnailId)
                {
                    DataSetScanning.ThumbnailRow thumbnailRow = Dataset.Thumbnail.FindByThumbnailId(bundleRow.ThumbnailId);
                    if (thumbnailRow == null)
                    {
                        throw new ArgumentException("Bundle Thumbnail not found");
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void LoadThumbnail()
        {
            var thumbnailId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            Guid projectId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            // The project is resolved through GetRow, so it must be loaded before its thumbnails;
            // this is also why projects cannot resolve their own thumbnail while loading.
            DataSetScanning.ProjectRow projectRow = GetRow<DataSetScanning.ProjectRow>(projectId);
            // thumbnailType and codecFormat are stored as raw ints with no lookup or range check.
            int thumbnailType = StreamReader.ReadInt32();
            int codecFormat = StreamReader.ReadInt32();

            var blobSliceId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            DataSetScanning.BlobSliceRow blobSliceRow = null;
            if (Guid.Empty != blobSliceId)
            {
                DataSetScanning.BinaryTypeRow binaryTypeRow = BinaryTypes[StreamReader.ReadInt32()];
                string path = StreamReader.ReadString();

                blobSliceRow = Dataset.BlobSlice.AddBlobSliceRow(blobSliceId, binaryTypeRow, path);
            }

            DataSetScanning.ThumbnailRow thumbnailRow = Dataset.Thumbnail.AddThumbnailRow(thumbnailId, projectRow, thumbnailType, codecFormat, blobSliceRow);
            // Thumbnails are registered in DataRows by id. The project, setup, tag and bundle
            // references to them are instead checked with FindByThumbnailId in ValidateThumbnails.
            DataRows.Add(thumbnailId, thumbnailRow);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Save(DataSetScanning.LwpoDataRow row)
        {
            // The leading byte is the item type LoadTable dispatches on; the fields after it must
            // follow the exact order in which LoadLwpoData reads them.
            StreamWriter.Write((byte)ItemType.LWPODATA);
            StreamWriter.Write(row.ResultId.ToByteArray());
            StreamWriter.Write(row.LwpoTypeId);
            StreamWriter.Write(row.Crc32);

            // A null BlobSliceId is written as Guid.Empty alone, with no binary type or path after
            // it, which is what LoadLwpoData expects.
            if (row.IsBlobSliceIdNull())
            {
                StreamWriter.Write(Guid.Empty.ToByteArray());
            }
            else
            {
                StreamWriter.Write(row.BlobSliceId.ToByteArray());
                // BinaryTypeId is written as the key that the loader uses to index BinaryTypes.
                StreamWriter.Write(row.BlobSliceRow.BinaryTypeId);
                StreamWriter.Write(row.BlobSliceRow.Path);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Save(DataSetScanning.TagRow row)
        {
            StreamWriter.Write((byte)ItemType.TAG);
            StreamWriter.Write(row.TagId.ToByteArray());
            StreamWriter.Write(row.ProjectId.ToByteArray());

            if (row.SetupRow == null)
            {
                StreamWriter.Write(Guid.Empty.ToByteArray());
            }
            else
            {
                StreamWriter.Write(row.SetupId.ToByteArray());
            }

            StreamWriter.Write(row.Name);
            StreamWriter.Write(row.Description);
            // ToBinary keeps the DateTime Kind along with the ticks and FromBinary restores it on
            // load; local times are converted to the reading machine's time zone.
            StreamWriter.Write(row.Created.ToBinary());
            StreamWriter.Write(row.ModificationIndex);
            StreamWriter.Write(row.HasPosition);

            // Coordinates are written even when HasPosition is false, because LoadTag reads them
            // unconditionally.
            StreamWriter.Write(row.PositionX);
            StreamWriter.Write(row.PositionY);
            StreamWriter.Write(row.PositionZ);

            // Written as a plain id; LoadTag does not resolve it against the Thumbnail table.
            StreamWriter.Write(row.ThumbnailId.ToByteArray());
            StreamWriter.Write(row.MimeType);
            StreamWriter.Write(row.Filename);

            if (row.BlobSliceRow == null)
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
        protected virtual void Save(DataSetScanning.ThumbnailRow row)
        {
            // Field order matches LoadThumbnail: thumbnail id, project id, type, codec, then the
            // blob slice block.
            StreamWriter.Write((byte)ItemType.THUMBNAIL);
            StreamWriter.Write(row.ThumbnailId.ToByteArray());
            StreamWriter.Write(row.ProjectId.ToByteArray());
            StreamWriter.Write(row.ThumbnailType);
            StreamWriter.Write(row.CodecFormat);

            if (row.BlobSliceRow == null)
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
            // Reads the whole activity record, base and newer fields alike, in one fixed sequence.
            // The last three values read are the ones Save(ActivityRow) appends after the base
            // writer.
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
            var environmentalCorrectionId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            bool doubleScan = StreamReader.ReadBoolean();
            bool applyRangeFilter = StreamReader.ReadBoolean();
            double minimumRange = StreamReader.ReadDouble();
            double maximumRange = StreamReader.ReadDouble();

            // The row is built detached with NewActivityRow so that nullable columns can be set or
            // nulled one by one before AddActivityRow puts it into the table.
            DataSetScanning.ActivityRow row = Dataset.Activity.NewActivityRow();
            row.ActivityId = activityId;
            row.ActivityTypeId = activityTypeId;

            // The stream marks missing values with sentinels: NaN for doubles, -1 for ints and
            // Guid.Empty for the point id each become a null column. For example, an azimuthCenter
            // of NaN calls SetAzimuthCenterNull, while 12.5 is stored as 12.5.
            if (!double.IsNaN(azimuthCenter))
            {
                row.AzimuthCenter = azimuthCenter;
            }
            else
            {
                row.SetAzimuthCenterNull();
            }

            if (!double.IsNaN(azimuthCenterDeviation))
            {
                row.AzimuthCenterDeviation = azimuthCenterDeviation;
            }
            else
            {
                row.SetAzimuthCenterDeviationNull();
            }

            if (!double.IsNaN(azimuthRange))
            {
                row.AzimuthRange = azimuthRange;
            }
            else
            {
                row.SetAzimuthRangeNull();
            }

            if (!double.IsNaN(elevationCenter))
            {
                row.ElevationCenter = elevationCenter;
            }
            else
            {
                row.SetElevationCenterNull();
            }

            if (!double.IsNaN(elevationCenterDeviation))
            {
                row.ElevationCenterDeviation = elevationCenterDeviation;
            }
            else
            {
                row.SetElevationCenterDeviationNull();
            }

            if (!double.IsNaN(elevationRange))
            {
                row.ElevationRange = elevationRange;
            }
            else
            {
                row.SetElevationRangeNull();
            }

            if (!double.IsNaN(estimatedDistance))
            {
                row.EstimatedDistance = estimatedDistance;
            }
            else
            {
                row.SetEstimatedDistanceNull();
            }

            // IsTiltCompEnabled has no sentinel and is always assigned.
            row.IsTiltCompEnabled = isTiltCompEnabled;

            // -1 is the int sentinel, so a real value of -1 cannot be stored; 0 and every other
            // value are kept as read.
            if (modeId != -1)
            {
                row.ModeId = modeId;
            }
            else
            {
                row.SetModeIdNull();
            }

            if (noOfLinesHorizontal != -1)
            {
                row.NoOfLinesHorizontal = noOfLinesHorizontal;
            }
            else
            {
                row.SetNoOfLinesHorizontalNull();
            }

            if (noOfLinesVertical != -1)
            {
                row.NoOfLinesVertical = noOfLinesVertical;
            }
            else
            {
                row.SetNoOfLinesVerticalNull();
            }

            if (!double.IsNaN(pictureExposureTime))
            {
                row.PictureExposureTime = pictureExposureTime;
            }
            else
            {
                row.SetPictureExposureTimeNull();
            }

            if (pictureHeight != -1)
            {
                row.PictureHeight = pictureHeight;
            }
            else
            {
                row.SetPictureHeightNull();
            }

            if (pictureWidth != -1)
            {
                row.PictureWidth = pictureWidth;
            }
            else
            {
                row.SetPictureWidthNull();
            }

            // Guid.Empty is the sentinel for the point id, turned into a null column rather than
            // stored.
            if (pointId != Guid.Empty)
            {
                row.PointId = pointId;
            }
            else
            {
                row.SetPointIdNull();
            }

            if (!double.IsNaN(resolutionDistance))
            {
                row.ResolutionDistance = resolutionDistance;
            }
            else
            {
                row.SetResolutionDistanceNull();
            }

            if (!double.IsNaN(resolutionHorizontal))
            {
                row.ResolutionHorizontal = resolutionHorizontal;
            }
            else
            {
                row.SetResolutionHorizontalNull();
            }

            if (!double.IsNaN(resolutionVertical))
            {
                row.ResolutionVertical = resolutionVertical;
            }
            else
            {
                row.SetResolutionVerticalNull();
            }

            if (!double.IsNaN(targetDiameter))
            {
                row.TargetDiameter = targetDiameter;
            }
            else
            {
                row.SetTargetDiameterNull();
            }

            if (targetFitTypeId != -1)
            {
                row.TargetFitTypeId = targetFitTypeId;
            }
            else
            {
                row.SetTargetFitTypeIdNull();
            }

            if (!double.IsNaN(targetHeight))
            {
                row.TargetHeight = targetHeight;
            }
            else
            {
                row.SetTargetHeightNull();
            }

            // Strings use the empty string as their marker. Unlike the fields above, the column is
            // left unset instead of being nulled explicitly, so it keeps whatever value
            // NewActivityRow gave it.
            if (targetId != "")
            {
                row.TargetId = targetId;
            }

            if (!double.IsNaN(targetOffset))
            {
                row.TargetOffset = targetOffset;
            }
            else
            {
                row.SetTargetOffsetNull();
            }

            if (targetTypeName != "")
            {
                row.TargetTypeName = targetTypeName;
            }

            if (userFieldOfViewType != -1)
            {
                row.UserFieldOfViewType = userFieldOfViewType;
            }
            else
            {
                row.SetUserFieldOfViewTypeNull();
            }

            if (userResolutionType != -1)
            {
                row.UserResolutionType = userResolutionType;
            }
            else
            {
                row.SetUserResolutionTypeNull();
            }

            if (pictureWhiteBalance != -1)
            {
                row.PictureWhiteBalance = pictureWhiteBalance;
            }
            else
            {
                row.SetPictureWhiteBalanceNull();
            }

            // The environmental correction id is stored even when it is Guid.Empty and is not
            // resolved to a row. doubleScan and applyRangeFilter are plain bools with no null form
            // here.
            row.EnvironmentalCorrectionId = environmentalCorrectionId;
            row.DoubleScan = doubleScan;
            row.ApplyRangeFilter = applyRangeFilter;

            // The branch order is reversed compared with the fields above, but the rule is the
            // same: NaN, which Save writes for a null range, becomes a null column again.
            if (double.IsNaN(minimumRange))
            {
                row.SetMinimumRangeNull();
            }
            else
            {
                row.MinimumRange = minimumRange;
            }

            if (double.IsNaN(maximumRange))
            {
                row.SetMaximumRangeNull();
            }
            else
            {
                row.MaximumRange = maximumRange;
            }

            // Registering by activity id lets later records resolve this activity through GetRow.
            Dataset.Activity.AddActivityRow(row);
            DataRows.Add(activityId, row);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Save(DataSetScanning.ActivityRow row)
        {
            // Writes the base activity fields first, then the three values LoadActivity reads
            // last, in the same order.
            base.Save(row);
            // A null ApplyRangeFilter is written as false, so it loads back as false rather than
            // null.
            StreamWriter.Write((!row.IsApplyRangeFilterNull() && row.ApplyRangeFilter));
            // Null ranges are written as NaN, which LoadActivity turns back into null columns.
            StreamWriter.Write(row.IsMinimumRangeNull() ? double.NaN : row.MinimumRange);
            StreamWriter.Write(row.IsMaximumRangeNull() ? double.NaN : row.MaximumRange);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void LoadResult()
        {
            Guid resultId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            string name = StreamReader.ReadString();

            Guid activityId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            // Activity type, result state and scan mode type are read as int keys into inherited
            // lookup tables rather than resolved from earlier records.
            DataSetScanning.ActivityTypeRow activityTypeRow = ActivityTypes[StreamReader.ReadInt32()];

            Guid executionContext = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            string scannerSerialNo = StreamReader.ReadString();

            Guid setupId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            // Setup and coordinate ids are looked up with GetRow, so those records must come
            // earlier in the file. Activity id and execution context stay plain Guids, not looked up.
            DataSetScanning.SetupRow setupRow = GetRow<DataSetScanning.SetupRow>(setupId);

            DataSetScanning.ResultStateRow resultStateRow = ResultStates[StreamReader.ReadInt32()];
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
            Guid coordinateId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            DataSetScanning.CoordinateRow coordinateRow = GetRow<DataSetScanning.CoordinateRow>(coordinateId);
            int numReturns = StreamReader.ReadInt32();
            int numScannedLines = StreamReader.ReadInt32();
            int numInvalidTiltLines = StreamReader.ReadInt32();
            bool compensatorState = StreamReader.ReadBoolean();

            int scanModeTypeId = StreamReader.ReadInt32();
            // The raw id read from the stream is only a key; the value stored is the
            // ScanModeTypeId of the ScanModeTypes row found for that key.
            int scanMode = ScanModeTypes[scanModeTypeId].ScanModeTypeId;
            int numberOfBackScanLines = StreamReader.ReadInt32();
            int scanQuality = StreamReader.ReadInt32();
            bool upsideDown = StreamReader.ReadBoolean();
            string scannerHardwareRevision = StreamReader.ReadString();

            // The environmental correction id is read here but applied only after AddResultRow, as
            // a separate assignment on the added row.
            Guid environmentalCorrectionId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            bool doubleScan = StreamReader.ReadBoolean();

            DataSetScanning.ResultRow resultRow = Dataset.Result.AddResultRow(
                resultId, name,
                activityId, activityTypeRow,
                executionContext, scannerSerialNo,
                setupRow, resultStateRow,
                started, finished, totalSize,
                errorMessage,
                azimuthCenter, azimuthRange, elevationCenter, elevationRange,
                noOfLinesHorizontal, noOfLinesVertical,
                coordinateRow, numReturns, numScannedLines, numInvalidTiltLines,
                compensatorState, scanMode,
                numberOfBackScanLines, scanQuality, upsideDown,
                scannerHardwareRevision, null,
                doubleScan);

            { // set identifier
                resultRow.EnvironmentalCorrectionId = environmentalCorrectionId;
                // Registering by result id is what lets LwpoData and RangeData records find this
                // result through GetRow.
                DataRows.Add(resultId, resultRow);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void LoadRangeData()
        {
            // The result must already be in DataRows; dataIndex, session and pass are stored as
            // read.
            DataSetScanning.ResultRow resultRow = GetRow<DataSetScanning.ResultRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));
            int dataIndex = StreamReader.ReadInt32();
            int session = StreamReader.ReadInt32();
            short pass = StreamReader.ReadInt16();

            var blobSliceId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            DataSetScanning.BlobSliceRow blobSliceRow = null;
            if (Guid.Empty != blobSliceId)
            {
                DataSetScanning.BinaryTypeRow binaryTypeRow = BinaryTypes[StreamReader.ReadInt32()];
                string path = StreamReader.ReadString();

                blobSliceRow = Dataset.BlobSlice.AddBlobSliceRow(blobSliceId, binaryTypeRow, path);
            }

            // Range data rows are not registered in DataRows, so later records cannot reference
            // them.
            Dataset.RangeData.AddRangeDataRow(resultRow, dataIndex, blobSliceRow, session, pass);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void LoadProject()
        {
            // Reads the base project fields followed by the three fields that Save(ProjectRow)
            // appends: modification index, station id template and thumbnail id.
            Guid projectId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            string name = StreamReader.ReadString();
            string creator = StreamReader.ReadString();
            string description = StreamReader.ReadString();
            DateTime timestamp = DateTime.FromBinary(StreamReader.ReadInt64());
            int scannerType = StreamReader.ReadInt32();
            uint modificationIndex = StreamReader.ReadUInt32();
            string stationIdTemplate = StreamReader.ReadString();
            // Stays a plain Guid: thumbnails resolve their project and so must follow it in the
            // stream, and ValidateThumbnails checks this id once everything is read.
            Guid thumbnailId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));

            DataSetScanning.ProjectRow row = Dataset.Project.AddProjectRow(projectId, name, creator, description, timestamp, scannerType, modificationIndex, stationIdTemplate, thumbnailId);
            // Registered so that setups, tags and thumbnails can resolve this project through
            // GetRow.
            DataRows.Add(projectId, row);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Save(DataSetScanning.ProjectRow row)
        {
            // Base project fields come first; the three appended here must stay in the order
            // LoadProject reads them.
            base.Save(row);
            StreamWriter.Write(row.ModificationIndex);
            StreamWriter.Write(row.StationIdTemplate);
            StreamWriter.Write(row.ThumbnailId.ToByteArray());
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void LoadSetup()
        {
            Guid setupId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));

            // SetupTypes is indexed by the int read, like the other lookup tables.
            DataSetScanning.SetupTypeRow setupTypeRow = SetupTypes[StreamReader.ReadInt32()];

            Guid projectId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            // Project and station point are both resolved through GetRow, so both records must
            // come before the setup in the stream.
            DataSetScanning.ProjectRow projectRow = GetRow<DataSetScanning.ProjectRow>(projectId);

            string instrumentSerialNr = StreamReader.ReadString();
            string instrumentType = StreamReader.ReadString();

            Guid stationPointId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            DataSetScanning.PointRow pointRow = GetRow<DataSetScanning.PointRow>(stationPointId);

            double heightOverPoint = StreamReader.ReadDouble();
            double orientation = StreamReader.ReadDouble();
            double omega = StreamReader.ReadDouble();
            double phi = StreamReader.ReadDouble();
            DateTime timestamp = DateTime.FromBinary(StreamReader.ReadInt64());
            string name = StreamReader.ReadString();
            double userDefinedOrientation = StreamReader.ReadDouble();
            int checkBackSightIndex = StreamReader.ReadInt32();
            double thresholdPosition = StreamReader.ReadDouble();
            double thresholdHeight = StreamReader.ReadDouble();
            double thresholdOrientation = StreamReader.ReadDouble();

            // These two values come from inherited methods called at this exact point, between the
            // threshold fields and the GPS fields; any stream reading they do happens at this
            // position in the record.
            Guid loadSetupResultGuid = GetLoadSetupResultGuid();
            string loadSetupInstrumentFirmware = GetLoadSetupInstrumentFirmware();

            string gpsPositionMessage = StreamReader.ReadString();
            short gpsPositionSource = StreamReader.ReadInt16();
            DateTime gpsPositionTime = DateTime.FromBinary(StreamReader.ReadInt64());
            uint modificationIndex = StreamReader.ReadUInt32();

            // Kept as a plain Guid and checked by ValidateThumbnails after loading.
            var thumbnailId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));

            DataSetScanning.SetupRow row = Dataset.Setup.AddSetupRow(
                setupId,
                projectRow,
                instrumentSerialNr,
                instrumentType,
                setupTypeRow,
                pointRow,
                heightOverPoint, orientation, omega,
                phi,
                timestamp,
                name,
                userDefinedOrientation, checkBackSightIndex,
                thresholdPosition, thresholdHeight, thresholdOrientation,
                loadSetupResultGuid, loadSetupInstrumentFirmware,
                gpsPositionMessage, gpsPositionSource, gpsPositionTime, modificationIndex,
                thumbnailId);
            // Registering the setup lets tags, links, setup poses and results resolve it through
            // GetRow.
            DataRows.Add(setupId, row);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Save(DataSetScanning.SetupRow row)
        {
            // Modification index and thumbnail id follow the base setup fields, matching the last
            // two values LoadSetup reads.
            base.Save(row);
            StreamWriter.Write(row.ModificationIndex);
            StreamWriter.Write(row.ThumbnailId.ToByteArray());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Save(DataSetScanning.LinkRow row)
        {
            // A link stores its two setup ids, the type, creation time and modification index,
            // then a bundle id, or Guid.Empty when the link has no bundle.
            StreamWriter.Write((byte)ItemType.LINK);
            StreamWriter.Write(row.FromSetupId.ToByteArray());
            StreamWriter.Write(row.ToSetupId.ToByteArray());
            // LoadLink reads this value with ReadInt16, so Type must be written as a two-byte
            // value or every later field shifts.
            StreamWriter.Write(row.Type);
            StreamWriter.Write(row.Created.ToBinary());
            StreamWriter.Write(row.ModificationIndex);

            if (row.BundleRow == null)
            {
                StreamWriter.Write(Guid.Empty.ToByteArray());
            }
            else
            {
                StreamWriter.Write(row.BundleId.ToByteArray());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadLink()
        {
            Guid fromSetupId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            // Both setups are resolved through GetRow, so they must come before the link.
            DataSetScanning.SetupRow setupRowFrom = GetRow<DataSetScanning.SetupRow>(fromSetupId);

            Guid toSetupId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            DataSetScanning.SetupRow setupRowTo = GetRow<DataSetScanning.SetupRow>(toSetupId);

            short type = StreamReader.ReadInt16();
            DateTime created = DateTime.FromBinary(StreamReader.ReadInt64());
            uint modificationIndex = StreamReader.ReadUInt32();

            // The bundle is looked up with FindByBundleId on the table rather than through GetRow,
            // and Save writes bundles before links so the row is present. A lookup that finds
            // nothing leaves bundleRow null, the same as Guid.Empty.
            var bundleId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            DataSetScanning.BundleRow bundleRow = null;
            if (Guid.Empty != bundleId)
            {
                bundleRow = Dataset.Bundle.FindByBundleId(bundleId);
            }

            // Links are not registered in DataRows.
            Dataset.Link.AddLinkRow(setupRowFrom, setupRowTo, type, created, modificationIndex, bundleRow);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Save(DataSetScanning.BundleRow bundle)
        {
            // The project id is written before the bundle id, and LoadBundle reads them in that
            // same order.
            StreamWriter.Write((byte)ItemType.BUNDLE);
            StreamWriter.Write(bundle.ProjectId.ToByteArray());
            StreamWriter.Write(bundle.BundleId.ToByteArray());
            StreamWriter.Write(bundle.Name);
            StreamWriter.Write(bundle.Created.ToBinary());
            StreamWriter.Write(bundle.ModificationIndex);
            StreamWriter.Write(bundle.ThumbnailId.ToByteArray());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadBundle()
        {
            // The project id is passed to AddBundleRow as a plain Guid and is not resolved through
            // GetRow here.
            Guid projectId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            Guid bundleId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            string name = StreamReader.ReadString();
            DateTime created = DateTime.FromBinary(StreamReader.ReadInt64());
            uint modificationIndex = StreamReader.ReadUInt32();

            var thumbnailId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            DataSetScanning.BundleRow row = Dataset.Bundle.AddBundleRow(projectId, bundleId, name, created, modificationIndex, thumbnailId);
            // Registered in DataRows by bundle id, although LoadLink finds bundles through the
            // table instead.
            DataRows.Add(bundleId, row);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Save(DataSetScanning.SetupPoseRow setupPose)
        {
            StreamWriter.Write((byte)ItemType.SETUPPOSE);
            StreamWriter.Write(setupPose.SetupId.ToByteArray());
            StreamWriter.Write(setupPose.Created.ToBinary());
            StreamWriter.Write(setupPose.ModificationIndex);
            // The pose is written as a single string and read back with ReadString.
            StreamWriter.Write(setupPose.Pose);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadSetupPose()
        {
            Guid setupId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            // The setup must come before the pose in the stream; setup poses are not registered in
            // DataRows.
            DataSetScanning.SetupRow setupRow = GetRow<DataSetScanning.SetupRow>(setupId);
            DateTime created = DateTime.FromBinary(StreamReader.ReadInt64());
            uint modificationIndex = StreamReader.ReadUInt32();
            string pose = StreamReader.ReadString();

            Dataset.SetupPose.AddSetupPoseRow(setupRow, created, modificationIndex, pose);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Save(DataSetScanning.EnvironmentalCorrectionRow row)
        {
            base.Save(row);
            // ApplyGeometricToScans is the only field appended after the base environmental
            // correction fields.
            StreamWriter.Write(row.ApplyGeometricToScans);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void LoadEnvironmentalCorrection()
        {
            var environmentalCorrectionId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            double temperature = StreamReader.ReadDouble();
            double pressure = StreamReader.ReadDouble();
            double groundHeight = StreamReader.ReadDouble();
            double userDefCorrection = StreamReader.ReadDouble();
            double atmosphericCorrection = StreamReader.ReadDouble();
            double geometricCorrection = StreamReader.ReadDouble();
            // Save writes ApplyGeometricToScans as the final bool after the base fields. Here it
            // is read back by its position only.
            bool applyGeometricToScans = StreamReader.ReadBoolean();

            // The row is added to the table but not to DataRows; activities and results keep its
            // id only as a plain Guid.
            Dataset.EnvironmentalCorrection.AddEnvironmentalCorrectionRow(environmentalCorrectionId, temperature, pressure, groundHeight, userDefCorrection, atmosphericCorrection, geometricCorrection, applyGeometricToScans);
        }
    }
}
