/*
 * Adds fisheye picture records to the version 19 format. Save writes everything the base writes,
 * then one EXTCAMERAPICTURE record per FishEyePicture row, each followed by SeparatorMagic.
 * LoadTable lets the base handle an item type before sending that type to LoadFisheyePicture. A
 * record holds the result id, picture index, timestamp, CenterAz, CenterEl, exposure time, image
 * size, capture face, name, a compression flag, RKin, VCam and a blob-slice reference. The write
 * order and the read order match field by field.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Alrinor.Scanning.Data
{  
    public class DataSetScanningSerializerV20 : DataSetScanningSerializerV19
    {
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataSetScanningSerializerV20(DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter) : base (dataset, streamReader, streamWriter) 
        {}
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Save()
        {
            base.Save();
            // Picture records follow all records that base.Save wrote, so the picture table is the
            // last part of this output.
            foreach(DataSetScanning.FishEyePictureRow row in Dataset.FishEyePicture)
            {
                Save(row);
                StreamWriter.Write(SeparatorMagic);
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void LoadTable(DataSetScanningSerializerV1.ItemType itemType)
        {
            base.LoadTable(itemType);
            switch(itemType)
            {
                case DataSetScanningSerializerV1.ItemType.EXTCAMERAPICTURE:
                    LoadFisheyePicture();
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Save(DataSetScanning.FishEyePictureRow row)
        {
            StreamWriter.Write((byte)DataSetScanningSerializerV1.ItemType.EXTCAMERAPICTURE);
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
            // An empty guid means no blob slice, and then the binary type id and path are left
            // out. LoadFisheyePicture uses the same test to decide whether to read them.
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
            // Read as a raw Int64 and passed on unchanged, unlike the DateTime timestamps
            // elsewhere that go through FromBinary.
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
            
            Guid blobSliceGuid = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            
            DataSetScanning.BlobSliceRow blobSliceRow = null;
            if (Guid.Empty != blobSliceGuid)
            {
                // The stored binary type id selects the type row through BinaryTypes. A BlobSlice
                // row is created for the guid before the picture row refers to it.
                DataSetScanning.BinaryTypeRow binaryTypeRow = this.BinaryTypes[StreamReader.ReadInt32()];
                string path = StreamReader.ReadString();

                blobSliceRow = this.Dataset.BlobSlice.AddBlobSliceRow(blobSliceGuid, binaryTypeRow, path);
            }
            
            // The final argument is fixed to false because this layout has no field for it.
            Dataset.FishEyePicture.AddFishEyePictureRow(result, pictureIndex, timestamp, centerAz, centerEl, exposureTime,
                                                        blobSliceRow, imageWidth, imageHeight, captureFace,
                                                        name, isCompressed, rKin, vCam, false);
        }
    }
}
