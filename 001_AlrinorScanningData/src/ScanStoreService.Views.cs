using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using Alrinor.Scanning.Measurement;

namespace Alrinor.Scanning.Data
{
    /// <summary>
    /// The IScanStore operations that show a result: previews, text reports, traverse stations,
    /// and the decoded lines the E57 export reads.
    /// </summary>
    public partial class ScanStoreService
    {
        // Challenges handed out by GetChallengeForAuthentication; a GetLines answer must match one.
        private readonly HashSet<string> challenges = new HashSet<string>();

        // Metres a point may lie behind a flat target's plane before the filter drops it.
        private const double FlatTolerance = 0.01;

        /// <summary>
        /// Range and target scans use their preview code; an image or external-camera picture
        /// is fitted into MaxWidth x MaxHeight like the range preview, the rest black.
        /// </summary>
        public Preview GetPreview(PreviewRequest request)
        {
            // The stored result and its setup, not the copy the request carries.
            var result = this.scanStoreImpl.LoadResult(request.ProjectId, request.Result.Id);
            var setup = result == null ? null : this.scanStoreImpl.LoadSetup(request.ProjectId, result.SetupId);
            if (setup == null)
            {
                throw Missing(string.Format("Result {0} of project {1} does not exist", request.Result.Id, request.ProjectId));
            }

            var rangeScanResult = result as RangeScanResult;
            if (rangeScanResult != null)
            {
                return ScanPreview.CreateRangeScanPreview(this.scanStoreImpl, request, setup, rangeScanResult);
            }
            var targetScanResult = result as TargetScanResult;
            if (targetScanResult != null)
            {
                return TargetScanPreview.CreateTargetScanPreview(this.scanStoreImpl, request, setup, targetScanResult);
            }
            var imageScanResult = result as ImageScanResult;
            if (imageScanResult != null)
            {
                var picture = imageScanResult.Pictures.Single(p => p.Index == request.DataIndex);
                return GetPicturePreview(request, picture.Blob, picture.Width, picture.Height);
            }
            var extCamResult = result as ImageScanExtCamResult;
            if (extCamResult != null)
            {
                var picture = extCamResult.Pictures.Single(p => p.Index == request.DataIndex);
                return GetPicturePreview(request, picture.Blob, picture.Width, picture.Height);
            }
            throw new FaultException(string.Format("Result {0} has no preview", result.Id));
        }

        private Preview GetPicturePreview(PreviewRequest request, BlobSliceData blob, int pictureWidth, int pictureHeight)
        {
            using (var stream = this.scanStoreImpl.GetBlobSliceStream(request.ProjectId, blob.BlobSliceId, true))
            using (var picture = LoadPicture(stream, blob.BinaryType, pictureWidth, pictureHeight))
            using (var bitmap = new Bitmap(request.MaxWidth, request.MaxHeight, PixelFormat.Format24bppRgb))
            {
                // The same fit as the range preview: the picture keeps its aspect ratio and fills
                // the width or the height.
                var scale = Math.Min((double)request.MaxWidth / picture.Width, (double)request.MaxHeight / picture.Height);
                var width = (int)Math.Round(picture.Width * scale);
                var height = (int)Math.Round(picture.Height * scale);
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.Black);
                    graphics.DrawImage(picture, (request.MaxWidth - width) / 2, (request.MaxHeight - height) / 2, width, height);
                }
                var bmp = new MemoryStream();
                bitmap.Save(bmp, ImageFormat.Bmp);
                return new Preview(null, 1, request.MaxWidth, request.MaxHeight, bmp.ToArray());
            }
        }

        // PGD and DP are decoded as the E57 export does; other pictures are read as stored.
        private static Image LoadPicture(Stream stream, BinaryType binaryType, int width, int height)
        {
            switch (binaryType)
            {
                case BinaryType.PGD:
                    using (var decoder = BlobSliceDecoderFactory.Create<IImageBlobSliceDecoder>(stream, binaryType))
                    using (var jpg = decoder.GetJPEGStream())
                    {
                        return Copy(jpg);
                    }
                case BinaryType.DP:
                    using (var decoder = BlobSliceDecoderFactory.Create<IImageBlobSliceDecoder>(stream, binaryType))
                    {
                        return Copy(new MemoryStream(decoder.Decode(width, height)));
                    }
                default:
                    return Copy(stream);
            }
        }

        // A copy, so the picture outlives the stream it was read from.
        private static Image Copy(Stream stream)
        {
            using (var image = Image.FromStream(stream))
            {
                return new Bitmap(image);
            }
        }

        public string GetSetupReport(Guid projectId, Guid setupId)
        {
            return this.scanStoreImpl.GetSetupReport(projectId, setupId);
        }

        public string GetResultReport(Guid projectId, Guid setupId, Guid resultId)
        {
            return this.scanStoreImpl.GetResultReport(projectId, setupId, resultId);
        }

        public string GetTraverseReport(Guid projectId, Guid traverseId)
        {
            return this.scanStoreImpl.GetTraverseReport(projectId, traverseId);
        }

        public IEnumerable<ITraverseStation> GetTraverseStations(Traverse traverse)
        {
            return this.scanStoreImpl.GetTraverseStations(traverse.ProjectId, traverse.Id);
        }

        /// <summary>
        /// A fresh random challenge. It stays valid, so one answer serves both faces of a target.
        /// </summary>
        public string GetChallengeForAuthentication()
        {
            var bytes = new byte[16];
            using (var random = new RNGCryptoServiceProvider())
            {
                random.GetBytes(bytes);
            }
            var challenge = BitConverter.ToString(bytes).Replace("-", "");
            lock (this.challenges)
            {
                this.challenges.Add(challenge);
            }
            return challenge;
        }

        /// <summary>
        /// The decoded lines of a scan (data index -1: all its blobs) or of one target face, in the
        /// scanner frame and filtered by the configuration. Only an answer that E57Exporter's key
        /// gives for a handed-out challenge is served.
        /// </summary>
        public IEnumerable<ScanLine> GetLines(ScanResult result, int dataIndex = -1, Tuple<bool, bool, MixedPixelFilterSetting> configuration = null, string challenge = null)
        {
            bool answered;
            lock (this.challenges)
            {
                answered = challenge != null && this.challenges.Any(c => E57Exporter.CreateRequestChallenge(E57Exporter.PrivateKey, c) == challenge);
            }
            if (!answered)
            {
                throw new FaultException<ScanStoreFault>(new ScanStoreFault { Type = ScanStoreFaultType.NotAuthorized }, "GetLines: wrong challenge answer");
            }

            var scanResult = (ScanResult)this.scanStoreImpl.LoadResult(result.ProjectId, result.Id);
            var filter = configuration == null ? new FilterConfiguration(false, true, MixedPixelFilterSetting.Filter_Front) : new FilterConfiguration(configuration.Item1, configuration.Item2, configuration.Item3);
            // A target's plane is that of the face read (data index 0 is face I).
            var target = scanResult as TargetScanResult;
            var center = target == null ? null : dataIndex == 1 ? target.MeasuredCenterFaceII : target.MeasuredCenterFaceI;
            var normal = target == null ? null : dataIndex == 1 ? target.NormalVectorFaceII : target.NormalVectorFaceI;
            var lines = new List<ScanLine>();
            using (var cache = this.scanStoreImpl.CreateScanBlobCache(scanResult.ProjectId, scanResult.Id, dataIndex))
            {
                IDecompressedLine decodedLine = null;
                var numLines = Math.Max(scanResult.NumAz, scanResult.NumScannedLines);
                for (var lineNumber = 0; lineNumber < numLines; lineNumber++)
                {
                    var decoder = cache.FindBlobSliceDecoder(lineNumber);
                    if (decoder == null)
                    {
                        continue;
                    }
                    if (decodedLine == null)
                    {
                        decodedLine = DecompressedLineFactory.Create(decoder.BlobBinaryType, scanResult.NumEl, scanResult.NumReturns);
                    }
                    var decompressor = (ILineDecompressor)decodedLine;
                    decompressor.ReadLine(decoder.GetLineStream(lineNumber));
                    decompressor.DecodeLine(false);
                    lines.Add(ToScanLine(lineNumber, decodedLine, filter, center, normal));
                }
                if (decodedLine != null)
                {
                    ((IDisposable)decodedLine).Dispose();
                }
            }
            return lines;
        }

        // Points without data (negative intensity, no range) or dropped by the filter keep their
        // elevation with a NaN range and intensity, so their x, y and z are NaN.
        private static ScanLine ToScanLine(int lineNumber, IDecompressedLine line, FilterConfiguration filter, SensorVector center, SensorVector normal)
        {
            var n = line.NumPointInLine;
            var scanLine = new ScanLine
            {
                LineIndex = lineNumber,
                Az = new double[n],
                El = new double[n],
                Range = new double[n],
                Intensity = new double[n]
            };
            var p20Line = line as IP20DecompressedLine;
            for (var i = 0; i < n; i++)
            {
                scanLine.Az[i] = line.Az[i];
                scanLine.El[i] = line.El[i];
                var keep = line.Intensity[i] >= 0 && line.Range[i] > 0
                    && !(p20Line != null && p20Line.Ambiguity[i])
                    && !(filter.IsFlat && !filter.IgnoreIsFlat && IsBehindPlane(line.Az[i], line.El[i], line.Range[i], center, normal));
                scanLine.Range[i] = keep ? line.Range[i] : double.NaN;
                scanLine.Intensity[i] = keep ? line.Intensity[i] : double.NaN;
            }
            return scanLine;
        }

        // A flat target drops the points more than FlatTolerance behind its plane (through the
        // measured centre, facing the scanner), which are the ones on the wall behind it.
        private static bool IsBehindPlane(double az, double el, double range, SensorVector center, SensorVector normal)
        {
            if (center == null)
            {
                return false;
            }
            double nx, ny, nz;
            if (normal != null)
            {
                nx = normal.X; ny = normal.Y; nz = normal.Z;
            }
            else
            {
                nx = -center.X; ny = -center.Y; nz = -center.Z;
            }
            var length = Math.Sqrt(nx * nx + ny * ny + nz * nz);
            if (length == 0)
            {
                return false;
            }
            // The normal is turned towards the scanner, whichever way it was stored.
            if (nx * center.X + ny * center.Y + nz * center.Z > 0)
            {
                length = -length;
            }
            var slanted = Math.Cos(el) * range;
            var dx = slanted * Math.Sin(az) - center.X;
            var dy = slanted * Math.Cos(az) - center.Y;
            var dz = Math.Sin(el) * range - center.Z;
            return (dx * nx + dy * ny + dz * nz) / length < -FlatTolerance;
        }
    }
}
