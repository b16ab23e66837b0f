/*
 * Writes one setup's stored scan, target and image results into an E57 file through the native
 * writer handle opened in the constructor and released in Dispose. Export sorts the results by
 * begin time and routes each one by its type string. Scans and targets become point headers that
 * are filled line by line and then finalized. Images become image headers plus JPEG bytes, linked
 * to the most recent scan's id. Point lines are fetched from the store with a SHA-1 response built
 * from the store's challenge and the key constant. Each exporter advances the shared progress by
 * one per line or picture, counting on from its current value, and stops after the current item
 * once cancellation is requested.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Alrinor.Scanning.Mathematics;
using Alrinor.Scanning.Measurement;

namespace Alrinor.Scanning.Data
{
    /// <summary>
    /// Holds a single writer handle for its whole lifetime, so one instance writes one file, and it
    /// must be disposed to release that handle.
    /// </summary>
    public class E57Exporter : IDisposable
    {
        /// <summary>
        /// Recorded as the sensor vendor in every scan and image header.
        /// </summary>
        private const string SensorVendor = "Contoso Instruments";
        /// <summary>
        /// Prepended to the store's challenge before hashing in GetChallengeForAuthentication.
        /// </summary>
        internal const string PrivateKey = "<PRIVATE_KEY>";

        /// <summary>
        /// Writer handle created for filePath; every E57Writer call in this class passes it.
        /// </summary>
        private readonly ulong m_handle;
        private readonly IScanStore m_scanStore;

        public E57Exporter(string filePath, IScanStore scanStore)
        {
            m_scanStore = scanStore;
            // If E57Writer.New throws, the constructor throws too, and no instance exists to
            // dispose.
            m_handle = E57Writer.New(filePath);
        }

        public void Dispose()
        {
            // Export must have returned before this runs, because every write goes through this
            // same handle.
            E57Writer.Release(m_handle);
        }

        /// <summary>
        /// Returns the number of progress steps a result will take, counted in the same unit the
        /// exporters step by. A Scan or Target gives its scanned line count, and an Image or
        /// ExtCamImage gives its file count. A null result gives 0, as does a type string whose
        /// object lacks the matching class or interface, or any other type. For example, a Scan
        /// with 1200 scanned lines gives 1200.
        /// </summary>
        public static int EstimateProgressTotal(Result result)
        {
            if (result == null)
            {
                return 0;
            }

            switch (result.Type)
            {
                case "Scan":
                case "Target":
                    var scanResult = result as ScanResult;
                    if (scanResult == null) return 0;
                    return scanResult.NumScannedLines;

                case "Image":
                case "ExtCamImage":
                    var imagingResult = result as IImagingResult;
                    if (imagingResult == null) return 0;
                    return imagingResult.NoOfFiles;
            }

            return 0;
        }

        /// <summary>
        /// Results are ordered by Begin, so each image is tied to the scan that began before it.
        /// </summary>
        public void Export(Setup setup, Progress progress, CancellationToken cancellationToken)
        {
            // sort results by begin/time and merge image to last scan
            var results = m_scanStore.GetResults(setup.ProjectId, setup.Id).OrderBy(r => r.Begin);
            // Holds the id of the latest Scan. Target results leave it unchanged, and images met
            // before any scan carry the empty Guid.
            var id = Guid.Empty;
            foreach (var r in results)
            {
                // After a cancel the result being written is finished; no further result is begun.
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }
                // The type string picks the cast, so an object that is not of the cast class
                // throws InvalidCastException.
                switch (r.Type)
                {
                    case "Scan":
                        id = r.Id;
                        ExportScan((ScanResult)r, setup, progress, cancellationToken);
                        break;
                    case "Target":
                        ExportTarget((TargetScanResult)r, setup, progress, cancellationToken);
                        break;
                    case "Image":
                        ExportImages((ImageScanResult)r, setup, id, progress, cancellationToken);
                        break;
                    case "ExtCamImage":
                        ExportImagesExtCam((ImageScanExtCamResult)r, setup, id, progress, cancellationToken);
                        break;
                    default:
                        // Unknown types are skipped without touching progress.
                        continue;
                }
            }
        }

        /// <summary>
        /// Writes each fisheye picture as a FISHEYE image linked to scanId, copying the stored blob
        /// bytes unchanged.
        /// </summary>
        private void ExportImagesExtCam(ImageScanExtCamResult result, Setup setup, Guid scanId, Progress progress, CancellationToken cancellationToken)
        {
            // Progress counts on from the caller's current value, so consecutive results add up
            // rather than restart.
            long progressValue = progress != null ? progress.TaskProgress : 0;
            foreach (var pic in result.Pictures)
            {
                var metadata = GetMetaData(pic, setup);
                metadata.ScanGuid = scanId.ToString();
                // The header goes first; the index it returns tells WriteImageData which image the
                // bytes belong to.
                var index = E57Writer.WriteImageHeader(m_handle, E57Writer.Image2DProjection.FISHEYE, metadata);
                var imageBuffer = new byte[pic.Blob.Length]; // same lenth 
                using (var stream = m_scanStore.GetBlobSliceStream(result.ProjectId, pic.Blob.BlobSliceId))
                {
                    // A stream may return less than asked in one Read call, so it is read until
                    // the buffer is full or the stream ends.
                    ReadFully(stream, imageBuffer);
                }
                // The header's ImageSize came from the blob length, which is also the length
                // written here.
                E57Writer.WriteImageData(m_handle, E57Writer.Image2DProjection.FISHEYE, index, pic.Blob.Length, imageBuffer);
                progressValue++;
                if (progress != null)
                {
                    progress.SetTaskProgress(progressValue);
                }
                // Checked after the write, so the picture in hand is completed before stopping.
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }
            }
        }
        
        /// <summary>
        /// Writes each picture as a SPHERICAL image. Unlike the fisheye path, the bytes may be
        /// converted, so the header size is taken from the converted buffer.
        /// </summary>
        private void ExportImages(ImageScanResult result, Setup setup, Guid scanId, Progress progress, CancellationToken cancellationToken)
        {
            long progressValue = progress != null ? progress.TaskProgress : 0;
            foreach (var pic in result.Pictures)
            {
                var metadata = GetMetaData(pic, setup);
                metadata.ScanGuid = scanId.ToString();
                var buffer = GetPictureData(pic, result.ProjectId);
                // Replaces the blob length set by GetMetaData, because PGD and DP pictures yield a
                // JPEG of a different length.
                metadata.ImageSize = buffer.Length;
                var index = E57Writer.WriteImageHeader(m_handle, E57Writer.Image2DProjection.SPHERICAL, metadata);
                E57Writer.WriteImageData(m_handle, E57Writer.Image2DProjection.SPHERICAL, index, buffer.Length, buffer);
                progressValue++;
                if (progress != null)
                {
                    progress.SetTaskProgress(progressValue);
                }
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Returns JPEG bytes for the picture according to its stored binary type. Any other type
        /// yields an empty array, which is then written as an image of size zero.
        /// </summary>
        private byte[] GetPictureData(Picture pic, Guid projectId)
        {
            var buffer = new byte[0];
            switch (pic.Blob.BinaryType)
            {
                case BinaryType.JPG:
                    buffer = new byte[pic.Blob.Length]; // same lenth 
                    using (var stream = m_scanStore.GetBlobSliceStream(projectId, pic.Blob.BlobSliceId))
                    {
                        ReadFully(stream, buffer);
                    }
                    break;
                // The JPEG inside a PGD picture is shorter than the stored blob, so it is copied
                // whole at its own length.
                case BinaryType.PGD:
                    using (var stream = m_scanStore.GetBlobSliceStream(projectId, pic.Blob.BlobSliceId))
                    using (var decoder = BlobSliceDecoderFactory.Create<IImageBlobSliceDecoder>(stream, pic.Blob.BinaryType))
                    using (var jpgStream = decoder.GetJPEGStream())
                    using (var jpg = new MemoryStream())
                    {
                        jpgStream.CopyTo(jpg);
                        buffer = jpg.ToArray();
                    }
                    break;
                case BinaryType.DP:
                    // E57 does not support raw data, first decode image than convert to jpg
                    using (var destination = new MemoryStream())
                    using (var source = m_scanStore.GetBlobSliceStream(projectId, pic.Blob.BlobSliceId))
                    {
                        byte[] bufferDp;
                        using (var decoder = BlobSliceDecoderFactory.Create<IImageBlobSliceDecoder>(source, pic.Blob.BinaryType))
                        {
                            // Decodes the raw data at the picture's own width and height into
                            // bytes that System.Drawing can load.
                            bufferDp = decoder.Decode(pic.Width, pic.Height);
                        }
                        using (var image = System.Drawing.Image.FromStream(new MemoryStream(bufferDp)))
                        {
                            // Re-encoded as JPEG, so the result length is the destination stream's
                            // length, not the blob length.
                            image.Save(destination, ImageFormat.Jpeg);
                        }
                        buffer = destination.ToArray();
                    }
                    break;
            }
            return buffer;
        }

        /// <summary>
        /// Fills the buffer from the start and stops when it is full or Read returns 0, which
        /// leaves any unread tail as zeros. For a 10-byte buffer read as 6 bytes and then 4, offset
        /// goes to 6, then 10, and the loop ends.
        /// </summary>
        private static void ReadFully(Stream stream, byte[] buffer)
        {
            var offset = 0;
            int read;
            while (offset < buffer.Length && (read = stream.Read(buffer, offset, buffer.Length - offset)) > 0)
            {
                offset += read;
            }
        }

        /// <summary>
        /// Builds image metadata for a spherical picture from its Outer and Inner values.
        /// Quaternion entries 0 to 3 become w, x, y, z, and the location becomes easting, northing
        /// and height.
        /// </summary>
        private static E57Writer.ImageMetaData GetMetaData(Picture pic, Setup setup)
        {
            var size = pic.Blob.Length;
            var quat = pic.Outer.Quaternion;
            var timestamp = new DateTime(pic.Timestamp);
            return new E57Writer.ImageMetaData
            {
                Name = pic.Name,
                ImageGuid = pic.Blob.BlobSliceId.ToString(),
                SensorVendor = SensorVendor,
                SensorSerialNr = setup.InstrumentSerialNr,
                SensorModel = setup.InstrumentType,
                AcquisitionTime = E57Writer.GetSecondsSinceEpoch(timestamp),
                Rotation = { w = quat[0], x = quat[1], y = quat[2], z = quat[3] },
                Translation = { x = pic.Outer.LocationEasting, y = pic.Outer.LocationNorthing, z = pic.Outer.LocationHeight },
                ImageSize = size,
                FocalLength = Math.Abs(pic.Inner.FocalLength),
                Height = pic.Height,
                Width = pic.Width,
                PixelHeight = pic.Inner.PixelSize,
                PixelWidth = pic.Inner.PixelSize,
                PrincipalPointX = pic.Inner.PrincipalPointX,
                PrincipalPointY = pic.Inner.PrincipalPointY
            };
        }

        /// <summary>
        /// Builds image metadata for a fisheye picture from its model's VCam parameter array. The
        /// rotation comes from GetRotationMatrix, the translation is entries 3 to 5 negated, and
        /// two values are reciprocals of entries 11 and 12.
        /// </summary>
        private static E57Writer.ImageMetaData GetMetaData(FishEyePicture pic, Setup setup)
        {
            var size = pic.Blob.Length;
            var matRw = GetRotationMatrix(pic.Model);
            var quatRw = Quaternion.FromRotationMatrix(matRw);
            var location = new double[] { -1 * pic.Model.VCam.Params[3], -1 * pic.Model.VCam.Params[4], -1 * pic.Model.VCam.Params[5] };
            // Reciprocal of the entry; for example, an entry of 0.5 gives 2.
            float focalLength = 1 / pic.Model.VCam.Params[11];
            float k = 1 / pic.Model.VCam.Params[12];
            return new E57Writer.ImageMetaData
            {
                Name = pic.Name,
                ImageGuid = pic.Blob.BlobSliceId.ToString(),
                SensorVendor = SensorVendor,
                SensorSerialNr = setup.InstrumentSerialNr,
                SensorModel = setup.InstrumentType,
                AcquisitionTime = E57Writer.GetSecondsSinceEpoch(new DateTime(pic.Timestamp)),
                Rotation = { w = quatRw[0], x = quatRw[1], y = quatRw[2], z = quatRw[3] },
                Translation = { x = location[0], y = location[1], z = location[2] },
                ImageSize = size,
                Height = pic.Height,
                Width = pic.Width,
                PixelHeight = k,
                PixelWidth = focalLength
            };
        }

        /// <summary>
        /// Composes the camera-to-world rotation from two fixed Euler rotations, multiplied on the
        /// left by orientation.RKin and then on the right by the rotation from the quaternion in
        /// VCam entries 19 to 22. Matrix products don't commute, so changing the order of the
        /// factors changes the result.
        /// </summary>
        private static Matrix GetRotationMatrix(ExtCamFisheyeImageOrientation orientation)
        {
            Vector rotation = Vector.FromValues(new double[] { -0.436, 0, 0 });
            // x,y,z 90, 0, 90 degrees in camera orientation
            Vector cameraOrientation = Vector.FromValues(new double[] { Math.PI / 2, 0, Math.PI / 2 });
            // from quat get rotation vehicle to world
            var quatVehicleToWorld = new double[4];
            // Copies four consecutive entries, starting at 19, into the quaternion array in order.
            for (var i = 0; i < 4; i++)
            {
                quatVehicleToWorld[i] = orientation.VCam.Params[19 + i];
            }
            var mat1 = Matrix.RotationMatrixFromEulerAngles(rotation);
            var mat2 = Matrix.RotationMatrixFromEulerAngles(cameraOrientation);
            // combine to rotation camera to vehicle
            mat1 = orientation.RKin * (mat1 * mat2);
            var mat3 = Matrix.RotationMatrixFromQuaternion(new Quaternion(quatVehicleToWorld));
            // total result camera to world
            return mat1 * mat3;
        }

        /// <summary>
        /// Builds scan header metadata. The pose comes from the setup's quaternion and station
        /// point, so every scan of one setup shares the same pose.
        /// </summary>
        private static E57Writer.ScanMetaData GetMetaData(ScanResult scanResult, Setup setup)
        {
            // For example, 1200 scanned lines and 800 elevations give the description "1200 x
            // 800".
            const string description = "{0} x {1}";
            var q = setup.Quaternion;
            // The executing assembly's version is recorded as the software version.
            var version = Assembly.GetExecutingAssembly().GetName().Version;

            return new E57Writer.ScanMetaData
            {
                Name = scanResult.Name,
                Description = string.Format(description, scanResult.NumScannedLines, scanResult.NumEl),
                AcquisitionTime = E57Writer.GetSecondsSinceEpoch(scanResult.Begin),
                ScanGuid = scanResult.Id.ToString(),
                SensorVendor = SensorVendor,
                SensorSerialNr = setup.InstrumentSerialNr,
                SensorModel = setup.InstrumentType,
                FirmwareVersion = setup.InstrumentFirmware,
                SoftwareVersion = version.ToString(),
                Rotation = { w = q[0], x = q[1], y = q[2], z = q[3] },
                Translation = { x = setup.StationPoint.Easting, y = setup.StationPoint.Northing, z = setup.StationPoint.Height },
                NumAz = scanResult.NumScannedLines,
                NumEl = scanResult.NumEl
            };
        }

        /// <summary>
        /// Writes one scan: the header first, then each line's x, y, z and intensity in the order
        /// the store returns them, then FinalizeScanLineData for the header's index.
        /// </summary>
        private void ExportScan(ScanResult scanResult, Setup setup, Progress progress, CancellationToken cancellationToken)
        {
            long taskValue = progress != null ? progress.TaskProgress : 0;
            var data = GetMetaData(scanResult, setup);

            var scanIndex = E57Writer.WriteScanHeader(m_handle, data);

            // A fresh response is computed for each scan from the store's current challenge.
            string challenge = GetChallengeForAuthentication(m_scanStore);
            var filter = new FilterConfiguration(true, true, MixedPixelFilterSetting.Filter_Front); // ignore isFlat to get points projected against back/middle wall
            // Consumed directly by the foreach without copying to a list, unlike in ExportTarget.
            var lines = m_scanStore.GetLines(scanResult, configuration: filter.GetTuple(), challenge: challenge);
            foreach (var line in lines)
            {
                var x = line.X();
                var y = line.Y();
                var z = line.Z();
                var intensity = line.Intensity;

                E57Writer.WriteScanLineData(m_handle, line.LineIndex, line.NumElevations, x, y, z, intensity);
                
                taskValue++;
                if (progress != null)
                {
                    progress.SetTaskProgress(taskValue);
                }
                // Checked after writing, so a cancelled scan keeps the lines already written.
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }
            }
            // Runs after a cancel too, so a header that was begun is finalized.
            E57Writer.FinalizeScanLineData(m_handle, scanIndex);
        }

        /// <summary>
        /// Works like ExportScan, but filters with the target's IsFlat and, for two-faced targets,
        /// appends face 1's lines after face 0's before writing.
        /// </summary>
        private void ExportTarget( TargetScanResult target, Setup setup, Progress progress, CancellationToken cancellationToken)
        {
            long taskValue = progress != null ? progress.TaskProgress : 0;
            var data = GetMetaData(target, setup);

            var scanIndex = E57Writer.WriteScanHeader(m_handle, data);
            string challenge = GetChallengeForAuthentication(m_scanStore);
            var filter = new FilterConfiguration(target.IsFlat);

            // Materialized as a list so the second face's lines can be appended to it.
            var lines = m_scanStore.GetLines(target, 0, configuration: filter.GetTuple(), challenge: challenge).ToList();
            if (target.HasTwoFaces)
            {
                var facetwo = m_scanStore.GetLines(target, 1, configuration: filter.GetTuple(), challenge: challenge).ToList();
                lines.AddRange(facetwo);
            }

            foreach (var line in lines)
            {
                var x = line.X();
                var y = line.Y();
                var z = line.Z();
                var intensity = line.Intensity;

                E57Writer.WriteScanLineData(m_handle, line.LineIndex, line.NumElevations, x, y, z, intensity);

                taskValue++;
                if (progress != null)
                {
                    progress.SetTaskProgress(taskValue);
                }
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }
            }
            // Called once for both faces, since they share one header.
            E57Writer.FinalizeScanLineData(m_handle, scanIndex);
        }

        /// <summary>
        /// Answers the store's challenge with the hash of the key constant followed by the
        /// challenge.
        /// </summary>
        private static string GetChallengeForAuthentication(IScanStore store)
        {
            string hashChallenge = store.GetChallengeForAuthentication();
            string hashResult = CreateRequestChallenge(PrivateKey, hashChallenge);
            return hashResult;
        }

        /// <summary>
        /// Returns the SHA-1 of the ASCII bytes of key followed by challenge, as 40 lowercase hex
        /// characters. ASCII encoding turns any non-ASCII character into '?' before hashing.
        /// </summary>
        internal static string CreateRequestChallenge(string key, string challenge)
        {
            var sha1 = new SHA1CryptoServiceProvider();
            StringBuilder sb = new StringBuilder();
            const int sixTeen = 16;
            const string digit = "0";
            // Hash key with challenge.
            var hashChallenge = Encoding.ASCII.GetBytes(key + challenge);
            var hashBytes = sha1.ComputeHash(hashChallenge);
            foreach (byte hashByte in hashBytes)
            {
                // Base 16 gives a single digit for bytes below 16, so those are left-padded to
                // keep two characters per byte; for example, byte 10 gives "a", which is stored as
                // "0a".
                var nibble = System.Convert.ToString(hashByte, sixTeen);
                if (nibble.Length == 1)
                {
                    nibble = digit + nibble;
                }
                sb.Append(nibble);
            }
            return sb.ToString();
        }
    }
}
