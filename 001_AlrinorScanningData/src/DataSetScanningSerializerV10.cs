/*
 * Reads and writes range-data and picture records in a binary layout that builds on the one
 * inherited from DataSetScanningSerializerV9, and overrides only these two record kinds. Each Save
 * method writes a one-byte ItemType tag and then the fields in a fixed order. The matching Load
 * method reads the same fields back in that order, without reading the tag, and then adds rows to
 * the Dataset tables. Both record kinds end with an optional blob slice: a GUID that is Guid.Empty
 * when there is none, and otherwise a binary type integer and a path string follow it.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace Alrinor.Scanning.Data
{
    /// <summary>
    /// Every other record kind keeps the behaviour inherited from DataSetScanningSerializerV9.
    /// DataSetScanningSerializerV11 derives from this class and replaces more records.
    /// </summary>
    public class DataSetScanningSerializerV10 : DataSetScanningSerializerV9
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataSetScanningSerializerV10(DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter)
            : base(dataset, streamReader, streamWriter)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void LoadRangeData()
        {
            // The record body starts with the owning result's GUID. The tag byte that Save writes
            // first is not read here.
            Guid resultId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            // Range data hangs off a ResultRow, which is obtained through GetRow from the GUID
            // that Save writes from ResultId.
            DataSetScanning.ResultRow resultRow = GetRow<DataSetScanning.ResultRow>(resultId);
            int dataIndex = StreamReader.ReadInt32();
            Guid blobSliceId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
            DataSetScanning.BlobSliceRow blobSlice = null;
            // Guid.Empty marks "no blob slice". The binary type and path are in the stream only
            // when the GUID differs from it. This test must mirror the IsBlobSliceIdNull branch in
            // Save, or every later field is read at the wrong offset.
            if (Guid.Empty != blobSliceId)
            {
                // This integer is the value Save writes from BlobSliceRow.BinaryTypeId, used as
                // the key into BinaryTypes.
                DataSetScanning.BinaryTypeRow binaryType = BinaryTypes[StreamReader.ReadInt32()];
                string path = StreamReader.ReadString();

                // Each record that carries a blob slice creates a new BlobSlice row, with the
                // stored GUID as its id.
                blobSlice = Dataset.BlobSlice.AddBlobSliceRow(blobSliceId, binaryType, path);
            }

            // The two trailing arguments are passed as 0 because this layout stores no field for
            // them.
            Dataset.RangeData.AddRangeDataRow(resultRow, dataIndex, blobSlice, 0, 0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Save(DataSetScanning.RangeDataRow row)
        {
            // The field order must match LoadRangeData exactly: result GUID, data index, then the
            // optional blob slice.
            StreamWriter.Write((byte)ItemType.RANGEDATA);
            StreamWriter.Write(row.ResultId.ToByteArray());
            StreamWriter.Write(row.DataIndex);
            if (row.IsBlobSliceIdNull())
            {
                // A missing blob slice is written as Guid.Empty alone, with no binary type or path
                // after it.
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
        protected override void LoadPicture()
        {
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
            // This layout has no colour-gain fields, so every picture loaded from it gets red,
            // green and blue gains of 1.0. DataSetScanningSerializerV13 reads real values at this
            // point in its layout.
            double gainRed = 1.0;
            double gainGreen = 1.0;
            double gainBlue = 1.0;

            // In this layout the blob slice comes straight after CameraPixelSize.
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
            // Writes the same field sequence that LoadPicture reads. GainRed, GainGreen and
            // GainBlue are not written, so a picture saved through this layout reloads with gains
            // of 1.0 whatever it held before.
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
            // A missing blob slice uses the same Guid.Empty marker as the range-data record.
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
    }
}
