/*
 * Stores each image line of a result as its own file. WriteBinaryData maps the binary type to a
 * file extension, names the file after the line number, and creates a slice under the result's
 * relative path. It copies the data, flushes and closes the slice at once, and keeps it in
 * BlobSlices. Commit and Rollback both only close the slices.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Alrinor.Scanning;
using System.Diagnostics;

namespace Alrinor.Scanning.Data
{
    public class P20ImageBlob : Blob
    {
        private static TraceSource tracer = new TraceSource("SCANSTORE");

        private readonly string relativePath;
        /// <summary>
        /// Set only for image-scan and external-camera results; for any other result type it keeps
        /// its default value.
        /// </summary>
        readonly Guid resultId;

        public P20ImageBlob(BinaryType type, string projectPath, Setup setup, Result result)
            : base(result.Id, type, projectPath)
        {
            if (result is ImageScanResult)
            {
            	resultId = result.Id;
            }

			if (result is ImageScanExtCamResult)
			{
				resultId = result.Id;
			}

            // The relative path is computed once from the setup, the result and the type, and
            // every slice of this blob goes under it.
            relativePath = Blob.GetResultRelativePath(setup, result, type);
        }

        public override void WriteBinaryData(BinaryData binaryData)
        {
            var lineNr = binaryData.LineNumber;

            string extension;

            // For example, an ExtCamImageMt9 line numbered 7 becomes Image-7.hdr.mt9. Bink and
            // plain JPEG data both get the jpg extension.
            switch (binaryData.BinaryType)
            {
                case BinaryType.ImageFileBitmap:
                    extension = "bmp";
                    break;
                case BinaryType.ImageFileJpg:
                case BinaryType.ExtCamImageBink:
                    extension = "jpg";
                    break;
                case BinaryType.ExtCamImageJpegXr:
                    extension = "jxr";
                    break;
                case BinaryType.ExtCamImageMt9:
                    extension = "hdr.mt9";
                    break;
                default:
                    // Any other type throws before a file is created or a slice is added.
                    throw new InvalidDataException("Bad image type");
            }

            var filename = String.Format("Image-{0}.{1}", lineNr, extension);

            // The file name depends only on the line number and extension, so two writes of the
            // same line and type target the same file.
            var image = new P20ImageBlobSlice(ProjectPath, relativePath, filename, lineNr, binaryData.Session, resultId);

            BlobSlices.Add(image);

            binaryData.Data.CopyTo(image.Stream);

            image.Stream.Flush();
            // Each slice is closed right after its write, so Commit and Rollback have no pending
            // data left to finish.
            image.Close();
        }

        public override void Commit()
        {
            CloseBlobSlices();
        }

        public override void Rollback()
        {
            CloseBlobSlices();
        }

    }
}
