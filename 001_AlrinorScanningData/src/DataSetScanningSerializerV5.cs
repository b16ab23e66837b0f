/*
 * Reads and writes picture records. Each record is tied to a result by its Guid and carries
 * timing, direction, image size, position, rotation and camera values, plus an optional blob slice
 * given as a binary type and a path. On load, a new BlobSlice row is created only when the path is
 * not empty; otherwise the picture has no blob slice. On save, a picture without a blob slice is
 * written as type 0 with an empty path, which the loader turns back into no blob slice. The colour
 * calibration slopes are not stored in this layout.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Alrinor.Scanning.Data
{
	public class DataSetScanningSerializerV5 : DataSetScanningSerializerV4
	{
		#region Constructor

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DataSetScanningSerializerV5( DataSetScanning dataset, BinaryReader streamReader, BinaryWriter streamWriter )
			: base( dataset, streamReader, streamWriter )
		{
		}

		#endregion

		#region Methods

		#region Picture

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void LoadPicture()
		{
			var resultRow = GetRow< DataSetScanning.ResultRow >( new Guid( StreamReader.ReadBytes( Const.LengthGuid ) ) );
			var pictureIndex = StreamReader.ReadInt32();
			var timeStampTicks = StreamReader.ReadInt64();
			var centerAz = StreamReader.ReadDouble();
			var centerEl = StreamReader.ReadDouble();
			var captureTime = StreamReader.ReadDouble();
			var imageWidth = StreamReader.ReadInt32();
			var imageHeight = StreamReader.ReadInt32();
			var captureFace = StreamReader.ReadInt32();
			var name = StreamReader.ReadString();
			var isCompressed = StreamReader.ReadBoolean();
			var binaryTypeNr = StreamReader.ReadInt32();
			var binaryTypeRow = BinaryTypes[ binaryTypeNr ];
			var path = StreamReader.ReadString();
			var locationEasting = StreamReader.ReadDouble();
			var locationNorthing = StreamReader.ReadDouble();
			var locationHeight = StreamReader.ReadDouble();
			var rotationOmega = StreamReader.ReadDouble();
			var rotationPhi = StreamReader.ReadDouble();
			var rotationKappa = StreamReader.ReadDouble();
			var camPrinPointX = StreamReader.ReadDouble();
			var camPrinPointY = StreamReader.ReadDouble();
			var camFocalLength = StreamReader.ReadDouble();
			var camPixelSize = StreamReader.ReadDouble();
			// Calibration slopes are absent from this layout, so every loaded picture gets 1.0 for
			// each of the three channels.
			var imageCalibrationSlopeRed = 1.0;
			var imageCalibrationSlopeGreen = 1.0;
			var imageCalibrationSlopeBlue = 1.0;
			DataSetScanning.BlobSliceRow blobSliceRow = null;
			// An empty path is the marker Save writes for a missing blob slice, so no BlobSlice
			// row is created in that case.
			if( path != "" )
			{
				// The slice gets a new Guid on every load, because Save writes only the binary
				// type and path and not the slice ID.
				blobSliceRow = Dataset.BlobSlice.AddBlobSliceRow( Guid.NewGuid(), binaryTypeRow, path );
			}
			Dataset.Picture.AddPictureRow( resultRow, pictureIndex, timeStampTicks,
				centerAz, centerEl, captureTime, blobSliceRow,
				imageWidth, imageHeight, captureFace, name, isCompressed,
				locationEasting, locationNorthing, locationHeight,
				rotationOmega, rotationPhi, rotationKappa,
				camPrinPointX, camPrinPointY, camFocalLength, camPixelSize,
				imageCalibrationSlopeRed, imageCalibrationSlopeGreen, imageCalibrationSlopeBlue,
				false );
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Save(DataSetScanning.PictureRow row)
		{
			StreamWriter.Write( (byte)DataSetScanning.ElementTypes.Picture );
			StreamWriter.Write( row.ResultId.ToByteArray() );
			StreamWriter.Write( row.PictureIndex );
			// Timestamp and ExposureTime fill the slots that LoadPicture reads back as
			// timeStampTicks and captureTime.
			StreamWriter.Write( row.Timestamp );
			StreamWriter.Write( row.CenterAz );
			StreamWriter.Write( row.CenterEl );
			StreamWriter.Write( row.ExposureTime );
			StreamWriter.Write( row.ImageWidth );
			StreamWriter.Write( row.ImageHeight );
			StreamWriter.Write( row.CaptureFace );
			StreamWriter.Write( row.Name );
			StreamWriter.Write( row.IsCompressed );
			if( row.IsBlobSliceIdNull() )
			{
				// Type 0 with an empty string stands for no blob slice; LoadPicture tests the
				// empty path.
				StreamWriter.Write( 0 );
				StreamWriter.Write( "" );
			}
			else
			{
				StreamWriter.Write( row.BlobSliceRow.BinaryTypeId );
				StreamWriter.Write( row.BlobSliceRow.Path );
			}
			StreamWriter.Write( row.LocationEasting );
			StreamWriter.Write( row.LocationNorthing );
			StreamWriter.Write( row.LocationHeight );
			StreamWriter.Write( row.RotatonOmega );
			StreamWriter.Write( row.RotationPhi );
			StreamWriter.Write( row.RotationKappa );
			StreamWriter.Write( row.CameraPrincipalPointX );
			StreamWriter.Write( row.CameraPrincipalPointY );
			StreamWriter.Write( row.CameraFocalLength );
			StreamWriter.Write( row.CameraPixelSize );
		}
		#endregion
		#endregion
	}
}
