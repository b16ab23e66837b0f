/*
 * Adds fisheye picture records that carry an IsCamOriCalib flag, and derives straight from the
 * version 19 serializer rather than from version 20. Save appends one EXTCAMERAPICTURE record per
 * FishEyePicture row after the base output, each followed by SeparatorMagic. LoadTable sends that
 * item type to LoadFisheyePicture after the base has handled it. The record layout matches the
 * version 20 picture record plus one extra boolean.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Alrinor.Scanning.Data
{
    public class DataSetScanningSerializerV21 : DataSetScanningSerializerV19
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataSetScanningSerializerV21(DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter)
            : base(dataset,
                   streamReader,
                   streamWriter)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Save()
        {
            base.Save();

            foreach (DataSetScanning.FishEyePictureRow row in Dataset.FishEyePicture)
            {
                Save(row);

                StreamWriter.Write(SeparatorMagic);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void LoadTable(ItemType itemType)
        {
            base.LoadTable(itemType);

            switch (itemType)
            {
                case ItemType.EXTCAMERAPICTURE:
                    LoadFisheyePicture();
                    break;
            }
        }

        #region [Save/Load Fisheye Picture]

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Save(DataSetScanning.FishEyePictureRow row)
        {
            StreamWriter.Write((byte)ItemType.EXTCAMERAPICTURE);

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
            StreamWriter.Write(row.RKin);
            StreamWriter.Write(row.VCam);
            // LoadFisheyePicture reads this flag right after VCam. Both sides must keep it in this
            // slot, or every later field shifts.
            StreamWriter.Write(row.IsCamOriCalib);

            // An empty guid stands for no blob slice and is then the last field of the record.
            // Otherwise the binary type id and path follow.
            if (row.IsBlobSliceIdNull())
                StreamWriter.Write(Guid.Empty.ToByteArray());
            else
            {
                StreamWriter.Write(row.BlobSliceId.ToByteArray());
                StreamWriter.Write(row.BlobSliceRow.BinaryTypeId);
                StreamWriter.Write(row.BlobSliceRow.Path);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void LoadFisheyePicture()
        {
            DataSetScanning.ResultRow result = GetRow<DataSetScanning.ResultRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));

            int pictureIndex = StreamReader.ReadInt32();
            // The timestamp is kept as a raw Int64 and handed to the row as is, with no DateTime
            // conversion.
            long timestamp = StreamReader.ReadInt64();
            double centerAz = StreamReader.ReadDouble();
            double centerEl = StreamReader.ReadDouble();
            double exposureTime = StreamReader.ReadDouble();
            int imageWidth = StreamReader.ReadInt32();
            int imageHeight = StreamReader.ReadInt32();
            int captureFace = StreamReader.ReadInt32();
            string name = StreamReader.ReadString();
            bool isCompressed = StreamReader.ReadBoolean();
            string rKin = StreamReader.ReadString();
            string vCam = StreamReader.ReadString();
            bool isCamOriCalib = StreamReader.ReadBoolean();
            Guid blobSliceGuid = new Guid(StreamReader.ReadBytes(Const.LengthGuid));

            DataSetScanning.BlobSliceRow blobSliceRow = null;
            if (Guid.Empty != blobSliceGuid)
            {
                // BinaryTypes is indexed by the id that Save took from the blob slice's type row.
                // The blob-slice row is added before the picture row that points to it.
                DataSetScanning.BinaryTypeRow binaryTypeRow = this.BinaryTypes[StreamReader.ReadInt32()];
                string path = StreamReader.ReadString();

                blobSliceRow = this.Dataset.BlobSlice.AddBlobSliceRow(blobSliceGuid, binaryTypeRow, path);
            }
            // The flag read from the stream is passed through here, where version 20 passes a
            // constant false.
            Dataset.FishEyePicture.AddFishEyePictureRow(result, pictureIndex, timestamp, centerAz, centerEl, exposureTime,
                                                        blobSliceRow, imageWidth, imageHeight, captureFace,
                                                        name, isCompressed, rKin, vCam, isCamOriCalib);
        }
        #endregion
    }
}
