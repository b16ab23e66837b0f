/*
 * Exports one setup's results through E57Exporter and checks the written file record by record. A
 * per-test ScanFixture acquires range scans, target scans and images into a scan store, and Export
 * runs the exporter with a fresh Progress and a cancellation token. Records parses the file as a
 * 24-byte header followed by records of a 4-byte ASCII tag, an Int32 length and that many payload
 * bytes. Store wrappers derived from ScanStoreService alter the results, serve blobs in 100-byte
 * reads, or cancel after the first line; a last test checks that GetLines refuses a wrong or
 * missing challenge answer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading;
using Alrinor.Scanning;
using Alrinor.Scanning.Data;
using Alrinor.Scanning.Measurement;
using Xunit;

namespace Alrinor.Scanning.Tests
{
    public class E57Tests : IDisposable
    {
        private readonly ScanFixture _f = new ScanFixture();
        /// <summary>
        /// A GUID in the name keeps parallel test instances from sharing a file.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), "h8_" + Guid.NewGuid().ToString("N") + ".e57");

        public void Dispose()
        {
            // File.Delete does not throw for a missing file, so tests that never write the .remote
            // copy still dispose cleanly.
            _f.Dispose();
            File.Delete(_file);
            File.Delete(_file + ".remote");
        }

        // The records of the stand-in file (layout in stubs/Scanner/E57Writer.cs).
        private static List<Tuple<string, byte[]>> Records(string path)
        {
            var records = new List<Tuple<string, byte[]>>();
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                Assert.Equal("ALRINOR E57 STAND-IN v1\n", Encoding.ASCII.GetString(reader.ReadBytes(24)));
                while (reader.BaseStream.Position < reader.BaseStream.Length)
                {
                    // The Int32 length is read before the payload, which is then taken in one
                    // ReadBytes call.
                    var tag = Encoding.ASCII.GetString(reader.ReadBytes(4));
                    records.Add(Tuple.Create(tag, reader.ReadBytes(reader.ReadInt32())));
                }
            }
            return records;
        }

        private static int[] Ints(byte[] payload, int count)
        {
            // Reads consecutive Int32 values at byte offsets 0, 4, 8, ….
            return Enumerable.Range(0, count).Select(i => BitConverter.ToInt32(payload, 4 * i)).ToArray();
        }

        private Progress Export(IScanStore store, string path, CancellationToken token)
        {
            var progress = new Progress();
            // The exporter is disposed before returning, so the file is complete and closed when
            // Records opens it.
            using (var exporter = new E57Exporter(path, store))
            {
                exporter.Export(_f.Setup, progress, token);
            }
            return progress;
        }

        [Fact]
        public void ExportWritesScanTargetAndPictureInProcessAndOverNetTcp()
        {
            var scan = _f.AcquireRangeScan();
            var target = _f.AcquireTargetScan();
            var jpeg = ScanFixture.Jpeg(40, 20, Color.Blue);
            var image = _f.AcquireImage(jpeg, 40, 20);

            var progress = Export(_f.Service, _file, CancellationToken.None);

            var records = Records(_file);
            var lines = records.Where(r => r.Item1 == "LINE").Select(r => r.Item2).ToList();
            // Scan index 0: lines 0..9; scan index 1: the target's face I then face II lines 0..3.
            Assert.Equal(Enumerable.Range(0, 10).Select(i => new[] { 0, i, ScanFixture.NumEl }), lines.Take(10).Select(l => Ints(l, 3)));
            Assert.Equal(new[] { 0, 1, 2, 3, 0, 1, 2, 3 }, lines.Skip(10).Select(l => Ints(l, 3)[1]));
            Assert.All(lines.Skip(10), l => Assert.Equal(1, Ints(l, 1)[0]));
            // First point of scan line 0: 10 m at az = -45° + 2.25°, el = -22.5°, intensity 0.8.
            var az = -Math.PI / 4 + 0.5 * Math.PI / 2 / ScanFixture.ScanLines;
            var el = -Math.PI / 8;
            // After three ints, x starts at byte 12, z at 28 and intensity at 36; the azimuth is
            // the middle of the first of ScanFixture.ScanLines columns spread over 90° from −45°.
            Assert.Equal(10 * Math.Cos(el) * Math.Sin(az), BitConverter.ToDouble(lines[0], 12), 4);
            Assert.Equal(10 * Math.Sin(el), BitConverter.ToDouble(lines[0], 28), 4);
            Assert.Equal(0.8, BitConverter.ToDouble(lines[0], 36), 3);
            // Each SEND payload holds the scan index and its line count: 10 lines for the range
            // scan, 8 for both faces of the target.
            Assert.Equal(new[] { new[] { 0, 10 }, new[] { 1, 8 } }, records.Where(r => r.Item1 == "SEND").Select(r => Ints(r.Item2, 2)));
            // The picture record has 16 bytes before the JPEG bytes, which must match exactly.
            Assert.Equal(jpeg, records.Single(r => r.Item1 == "IMGD").Item2.Skip(16));
            // The progress counts every line and picture written, as estimated beforehand.
            var total = new Result[] { scan, target, image }.Sum(r => E57Exporter.EstimateProgressTotal(r));
            // One progress step per written line plus one for the single picture.
            Assert.Equal(lines.Count + 1, total);
            Assert.Equal(total, progress.TaskProgress);

            // The same export through the remote proxy must produce a byte-identical file.
            var remote = _f.Remote();
            Export(remote, _file + ".remote", CancellationToken.None);
            ((ICommunicationObject)remote).Close();
            Assert.Equal(File.ReadAllBytes(_file), File.ReadAllBytes(_file + ".remote"));
        }

        [Fact]
        public void PicturesAreWrittenWholeWhenTheStoreHandsThemOverInPieces()
        {
            var jpeg = ScanFixture.Jpeg(40, 20, Color.Blue);
            var image = _f.AcquireImage(jpeg, 40, 20);
            // A PGD picture: a camera header, then the JPEG, so the stored blob is longer.
            var pgd = _f.AcquireImage(new byte[64].Concat(jpeg).ToArray(), 40, 20);
            // The change marks the second picture's blob as PGD and adds an external-camera result
            // whose fish-eye picture reuses the first image's blob.
            var store = new TrickleStore(_f.Server.Store, results =>
            {
                results.OfType<ImageScanResult>().Single(r => r.Id == pgd.Id).Pictures[0].Blob.BinaryType = BinaryType.PGD;
                var blob = results.OfType<ImageScanResult>().Single(r => r.Id == image.Id).Pictures[0].Blob;
                var vcam = new float[23];
                vcam[11] = vcam[12] = vcam[19] = 1;
                var fishEye = new FishEyePicture { Blob = blob, Name = "F0", Width = 40, Height = 20, Model = new ExtCamFisheyeImageOrientation { VCam = new VCamModel { Params = vcam }, RKin = new Mathematics.Matrix { [0, 0] = 1, [1, 1] = 1, [2, 2] = 1 } } };
                return results.Concat(new[] { new ImageScanExtCamResult { Id = Guid.NewGuid(), ProjectId = _f.ProjectId, SetupId = _f.Setup.Id, Begin = pgd.Begin.AddMinutes(1), Pictures = new[] { fishEye } } }).ToArray();
            });

            Export(store, _file, CancellationToken.None);

            // JPG, PGD and external-camera picture: each the whole JPEG, no more.
            var images = Records(_file).Where(r => r.Item1 == "IMGD").Select(r => r.Item2).ToList();
            // Each of the three payloads holds the JPEG length at offset 8 and then exactly the
            // JPEG: the 64 bytes before the PGD's JPEG are left out, and the 100-byte reads must
            // still be joined into one whole picture.
            Assert.Equal(3, images.Count);
            Assert.All(images, d => Assert.Equal(jpeg, d.Skip(16)));
            Assert.All(images, d => Assert.Equal(jpeg.Length, BitConverter.ToInt64(d, 8)));
        }

        // The service with its results passed through a change, and blobs served 100 bytes per Read.
        private sealed class TrickleStore : ScanStoreService, IScanStore
        {
            /// <summary>
            /// Applied to every results array the base service returns.
            /// </summary>
            private readonly Func<Result[], Result[]> _change;

            public TrickleStore(IScanStoreImpl impl, Func<Result[], Result[]> change) : base(impl)
            {
                _change = change;
            }

            /// <summary>
            /// new only hides the base method, but because the class lists IScanStore again, calls
            /// through that interface reach this version.
            /// </summary>
            public new Result[] GetResults(Guid projectId, Guid setupId)
            {
                return _change(base.GetResults(projectId, setupId));
            }

            public new Stream GetBlobSliceStream(Guid projectId, Guid blobSliceId)
            {
                var data = new MemoryStream();
                // The whole blob is copied out and the base stream disposed before a TrickleStream
                // over the copy is handed out.
                using (var stream = base.GetBlobSliceStream(projectId, blobSliceId))
                {
                    stream.CopyTo(data);
                }
                return new TrickleStream(data.ToArray());
            }
        }

        private sealed class TrickleStream : MemoryStream
        {
            /// <summary>
            /// Passing false makes the stream read-only over the given bytes.
            /// </summary>
            public TrickleStream(byte[] data) : base(data, false)
            {
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                // Never more than 100 bytes per call, so a reader that expects one Read to fill
                // its buffer gets a short read.
                return base.Read(buffer, offset, Math.Min(count, 100));
            }
        }

        [Fact]
        public void ExportCancelledDuringTheFirstScanClosesItAfterTheCurrentLineAndBeginsNoOtherResult()
        {
            _f.AcquireRangeScan();
            _f.AcquireTargetScan();

            using (var cancel = new CancellationTokenSource())
            {
                // The token is cancelled while the first scan's first line is being read.
                Export(new CancellingStore(_f.Server.Store, cancel), _file, cancel.Token);
            }

            var records = Records(_file);
            // Only the first scan's header, that one line and its end record are written, and the
            // target scan is never begun.
            Assert.Equal(new[] { "SCAN", "LINE", "SEND" }, records.Select(r => r.Item1));
            // The end record gives scan index 0 and a count of one line.
            Assert.Equal(new[] { 0, 1 }, Ints(records[2].Item2, 2));
        }

        // The service, cancelling the export as soon as the first scan line is read.
        private sealed class CancellingStore : ScanStoreService, IScanStore
        {
            private readonly CancellationTokenSource _cancel;

            public CancellingStore(IScanStoreImpl impl, CancellationTokenSource cancel) : base(impl)
            {
                _cancel = cancel;
            }

            public new IEnumerable<ScanLine> GetLines(ScanResult result, int dataIndex = -1, Tuple<bool, bool, MixedPixelFilterSetting> configuration = null, string challenge = null)
            {
                // The token is cancelled before each line is handed over, so the exporter sees the
                // cancellation while writing the first line.
                foreach (var line in base.GetLines(result, dataIndex, configuration, challenge))
                {
                    _cancel.Cancel();
                    yield return line;
                }
            }
        }

        [Fact]
        public void GetLinesRefusesAWrongOrMissingAnswer()
        {
            var scan = _f.AcquireRangeScan();
            var service = _f.Service;
            var challenge = service.GetChallengeForAuthentication();
            var filter = new FilterConfiguration(true, true, MixedPixelFilterSetting.Filter_Front).GetTuple();
            string otherKey;
            using (var sha1 = SHA1.Create())
            {
                // A hex SHA-1 over a different prefix and the challenge: well formed, yet not the
                // expected answer.
                otherKey = string.Concat(sha1.ComputeHash(Encoding.ASCII.GetBytes("other" + challenge)).Select(b => b.ToString("x2")));
            }

            // A wrong answer, the bare challenge and no answer at all must each raise
            // FaultException<ScanStoreFault>.
            Assert.Throws<FaultException<ScanStoreFault>>(() => service.GetLines(scan, configuration: filter, challenge: otherKey));
            Assert.Throws<FaultException<ScanStoreFault>>(() => service.GetLines(scan, configuration: filter, challenge: challenge));
            Assert.Throws<FaultException<ScanStoreFault>>(() => service.GetLines(scan, configuration: filter));
        }
    }
}
