/*
 * Reads and writes picture records of the 0.2.4 scanning data format, adding camera pose,
 * calibration, colour gain, HDR and an optional blob slice to what the 0.2.3 serializer handles.
 * LoadPicture and Save(PictureRow) mirror each other: every field Save writes, LoadPicture reads
 * back with the matching BinaryReader call in the same order. A change to one must be repeated in
 * the other, or every later field in the stream shifts. The blob slice is written as an id,
 * followed by its binary type index and path only when that id is not Guid.Empty.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Alrinor.Scanning.Data.DataSetScanningTableAdapters;
using Alrinor.Emd;
using Emd.Mathematics;
using Scancontrol;
using Alrinor.Trace;

namespace Alrinor.Scanning.Data
{
  /// <summary>
  /// Serializer for version 0.2.4	
  /// </summary>
  public class DataSetScanningSerializerV24 : DataSetScanningSerializerV23
  {
    #region Constructors

    [MethodImpl(MethodImplOptions.NoInlining)]
    public DataSetScanningSerializerV24(DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter)
      : base(dataset, streamReader, streamWriter)
    {
    }
    #endregion

    #region Methods
    /// <summary>
    /// Reads one picture record, whose item-type byte was already consumed before dispatch, and
    /// adds it to Dataset.Picture. The owning result is looked up by id through GetRow before any
    /// other field is read.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void LoadPicture()
    {
      DataSetScanning.ResultRow resultRow =
       GetRow<DataSetScanning.ResultRow>(new Guid(StreamReader.ReadBytes(Const.LengthGuid)));
      int pictureIdx = StreamReader.ReadInt32();
      long timestamp = StreamReader.ReadInt64();
      double centerAz = StreamReader.ReadDouble();
      double centerEl = StreamReader.ReadDouble();
      double exposureTime = StreamReader.ReadDouble();
      int width = StreamReader.ReadInt32();
      int height = StreamReader.ReadInt32();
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
      double gainRed = StreamReader.ReadDouble();
      double gainGreen = StreamReader.ReadDouble();
      double gainBlue = StreamReader.ReadDouble();
      bool isHdr = StreamReader.ReadBoolean();

      // A Guid.Empty id marks a picture without a blob slice. In that case no type index or path
      // follows in the stream, and the picture row gets a null blob slice.
      var blobSliceId = new Guid(StreamReader.ReadBytes(Const.LengthGuid));
      DataSetScanning.BlobSliceRow blobSliceRow = null;
      if (Guid.Empty != blobSliceId)
      {
        // The stored Int32 is used as an index into BinaryTypes, and it pairs with the
        // BinaryTypeId that Save writes.
        DataSetScanning.BinaryTypeRow binaryTypeRow =
          BinaryTypes[StreamReader.ReadInt32()];
        string blobSlicePath = StreamReader.ReadString();
        // The blob slice row is added first so that the picture row below can reference it.
        blobSliceRow = Dataset.BlobSlice.AddBlobSliceRow(blobSliceId, binaryTypeRow, blobSlicePath);
      }

      Dataset.Picture.AddPictureRow(resultRow, pictureIdx, timestamp, centerAz, centerEl, exposureTime,
        blobSliceRow, width, height, captureFace, name, isCompressed,
        locationEasting, locationNorthing, locationHeight,
        rotationOmega, rotationPhi, rotationKappa,
        cameraPrincipalPointX, cameraPrincipalPointY,
        cameraFocalLength, cameraPixelSize,
        gainRed, gainGreen, gainBlue, isHdr);
    }

    /// <summary>
    /// Writes a picture as the PICTURE type byte followed by the fields LoadPicture reads, in the
    /// same order. Each column's type must match the reader call used for it, for example Timestamp
    /// is read back as an Int64 and CaptureFace as an Int32.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void Save(DataSetScanning.PictureRow row)
    {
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
      StreamWriter.Write(row.GainRed);
      StreamWriter.Write(row.GainGreen);
      StreamWriter.Write(row.GainBlue);
      StreamWriter.Write(row.IsHdr);

      // A missing blob slice is written as Guid.Empty alone, which the loader takes as the signal
      // that no type index or path follows.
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
    #endregion
  }
}
