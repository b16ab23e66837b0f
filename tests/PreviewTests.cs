/*
 * Builds an in-process scan store server on loopback holding one project, one setup and a group of
 * three activities: a range scan, a target scan and an image. It then feeds results into it the
 * way a scanner would, and checks the previews, the setup thumbnail and the text reports read back
 * from the service. ScanFixture owns the server and its temp folder. Its Acquire methods share the
 * control service and a clock that moves one minute per result. xUnit builds a new PreviewTests
 * instance for every test, so each test gets its own fixture, ports and folder, released in
 * Dispose.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Alrinor.Scanning;
using Alrinor.Scanning.Data;
using Xunit;
using Point = Alrinor.Scanning.Data.Point;

namespace Alrinor.Scanning.Tests
{
    // A back end on 127.0.0.1 (ScanStoreServer) with one setup whose range scan, target scan and
    // image are acquired through the control service as the scanner sends them.
    internal sealed class ScanFixture : IDisposable
    {
        /// <summary>
        /// ScanLines is the azimuth line count declared on both the activity and the result, while
        /// only WrittenLines of them are sent. Previews should therefore show data over
        /// WrittenLines/ScanLines of their width: 10/20, the left half.
        /// </summary>
        public const int ScanLines = 20;      // lines of the full scan window
        public const int WrittenLines = 10;   // lines 0..9 are sent
        /// <summary>
        /// Elevation points per range line; Line writes this many 7-byte points into every record.
        /// </summary>
        public const int NumEl = 10;
        /// <summary>
        /// AcquireTargetScan sends twice this many lines, one block per face, each block in its own
        /// session.
        /// </summary>
        public const int TargetLines = 4;     // per face
        /// <summary>
        /// A unique temp folder per fixture means repeated or parallel runs never share server
        /// data; Dispose deletes it recursively.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "h8_" + Guid.NewGuid().ToString("N"));
        private readonly ControlScanStoreService _control;
        private readonly ActivityGroup _group;
        /// <summary>
        /// Begin times of results come from this clock via Next, so every result begins later than
        /// the setup's TimeStamp and later than the result acquired before it.
        /// </summary>
        private DateTime _begin = new DateTime(2024, 5, 1, 10, 0, 0);

        public ScanFixture()
        {
            // Remote connects to this Port; the server takes a second port from another FreePort
            // call.
            Port = FreePort();
            Server = new ScanStoreServer(_folder, Port, FreePort(), IPAddress.Loopback);
            ProjectId = Guid.NewGuid();
            // The project row is committed before the control service inserts the setup that
            // refers to it.
            Server.Store.InsertOrUpdate(new Project { Id = ProjectId, Name = "H8", Location = StorageLocation.Internal });
            Server.Store.Commit();
            Setup = new Setup
            {
                Id = Guid.NewGuid(), ProjectId = ProjectId, Name = "SW1", TimeStamp = _begin, InstrumentType = "P50", InstrumentSerialNr = "1234",
                Quaternion = new[] { 1.0, 0, 0, 0 },
                StationPoint = new Point { Id = Guid.NewGuid(), ProjectId = ProjectId, Name = "STN1", Easting = 100, Northing = 200, Height = 10 }
            };
            // The range activity declares ScanLines by NumEl; AcquireRangeScan declares the same
            // counts on its result.
            Activity = new RangeScan { Id = Guid.NewGuid(), NumAz = ScanLines, NumEl = NumEl };
            // The order of this array matters: AcquireTargetScan and AcquireImage take their
            // ActivityId from indexes 1 and 2 of the group.
            _group = new ActivityGroup("G1", new Activity[] { Activity, new TargetScan { Id = Guid.NewGuid() }, new ImageScan { Id = Guid.NewGuid() } });
            _control = new ControlScanStoreService(Server.Store);
            // The setup is first stored without a thumbnail. InsertSetup(true) repeats this insert
            // later, so a thumbnail can be drawn from results that already exist.
            _control.InsertOrUpdate(Setup, _group, false);
        }

        public ScanStoreServer Server { get; private set; }
        public int Port { get; private set; }
        public Guid ProjectId { get; private set; }
        public Setup Setup { get; private set; }
        public RangeScan Activity { get; private set; }
        /// <summary>
        /// Each read creates a new in-process service over the same store, so tests reach it
        /// without a channel or port.
        /// </summary>
        public IScanStore Service { get { return new ScanStoreService(Server.Store); } }

        public IScanStore Remote()
        {
            // Connects over net.tcp to Port on loopback, using the binding and URL the factory
            // builds for it.
            var binding = ScanStoreFactory.GetNetTcpBinding();
            return new ChannelFactory<IScanStore>(binding, new EndpointAddress(ScanStoreFactory.GetServiceUrl("127.0.0.1", Port, binding))).CreateChannel();
        }

        public void InsertSetup(bool createThumbnail)
        {
            // Same insert as in the constructor but with createThumbnail true, so any result
            // acquired before this call can feed the thumbnail.
            _control.InsertOrUpdate(Setup, _group, createThumbnail);
        }

        // Lines 0..9 of a 20-line scan over 90° x 45° at 10 m with intensity 0.8.
        public RangeScanResult AcquireRangeScan()
        {
            // Centre direction (0, 0) with the extents π/2 and π/4 as the SensorWindow constructor
            // takes them; the line azimuths below use this window's Left and DeltaAz.
            var window = new SensorWindow(new SensorDirection(0, 0), Math.PI / 2, Math.PI / 4);
            var result = new RangeScanResult
            {
                Id = Guid.NewGuid(), ProjectId = ProjectId, SetupId = Setup.Id, ActivityId = Activity.Id, Name = "Scan", Begin = Next(),
                NumAz = ScanLines, NumEl = NumEl, NumReturns = 1, NumScannedLines = WrittenLines, NumOfNonOverlappingFrontLines = ScanLines, Window = window
            };
            Acquire(result, BinaryType.RangePassRawXYZAmp, Enumerable.Range(0, WrittenLines).Select(i =>
                Send(result.Id, BinaryType.RangePassRawXYZAmp, 0, i, Line(i, (float)(window.Left + (i + 0.5) * window.DeltaAz / ScanLines), (float)(-Math.PI / 8), (float)(Math.PI / 4 / (NumEl - 1)), NumEl, 10f))));
            return result;
        }

        // Both faces of target "T1" with TargetLines lines each, face I at 5 m, face II at 6 m.
        public TargetScanResult AcquireTargetScan()
        {
            // Face.Both together with NumScannedLines = 2·TargetLines = 8 covers both faces.
            // GetResultReport turns the two measured centres into the distances the report test
            // checks.
            var result = new TargetScanResult
            {
                Id = Guid.NewGuid(), ProjectId = ProjectId, SetupId = Setup.Id, ActivityId = _group.Activities[1].Id, Name = "T1", Begin = Next(),
                NumAz = TargetLines, NumEl = 5, NumReturns = 1, NumScannedLines = 2 * TargetLines, Face = Face.Both,
                TargetScanResultState = TargetScanResultState.Complete, Window = new SensorWindow(new SensorDirection(0.6435, 0), 0.04, 0.03),
                Target = new Target { Id = "T1", TypeName = "Sphere", Height = 1.5, TotalHeight = 1.5, Diameter = 0.1 },
                MeasuredCenterFaceI = new SensorVector(3, 4, 1.5), MeasuredCenterFaceII = new SensorVector(3.6, 4.8, 1.5)
            };
            // Index i from 0 to 7 splits into session i/4 and line i%4. Indexes 0..3 form session
            // 0 at 5 m and 4..7 form session 1 at 6 m, each session restarting its lines at 0.
            // Line l gets azimuth 0.6235 + (l + 0.5)·0.01, e.g. 0.6285 for l = 0 and 0.6585 for l
            // = 3. Its five elevations run from −0.015 in steps of 0.0075 up to +0.015.
            Acquire(result, BinaryType.TargetScanTimestampXYZ, Enumerable.Range(0, 2 * TargetLines).Select(i =>
                Send(result.Id, BinaryType.TargetScanTimestampXYZ, i / TargetLines, i % TargetLines, Line(i % TargetLines, (float)(0.6235 + (i % TargetLines + 0.5) * 0.01), -0.015f, 0.0075f, 5, i < TargetLines ? 5f : 6f))));
            return result;
        }

        public ImageScanResult AcquireImage(byte[] jpeg, int width, int height)
        {
            // One picture at index 0 with identity outer orientation; Width and Height are copied
            // from the caller as given and are not read from the JPEG bytes.
            var result = new ImageScanResult
            {
                Id = Guid.NewGuid(), ProjectId = ProjectId, SetupId = Setup.Id, ActivityId = _group.Activities[2].Id, Name = "Img", Begin = Next(),
                Pictures = new[] { new Picture { Index = 0, Name = "P0", Width = width, Height = height, Timestamp = _begin.Ticks, Outer = new OuterOrientation { Quaternion = new[] { 1.0, 0, 0, 0 } }, Inner = new InnerOrientation() } }
            };
            Acquire(result, BinaryType.ImageFileJpg, new[] { new BinaryData { ResultId = result.Id, BinaryType = BinaryType.ImageFileJpg, LineNumber = 0, Size = jpeg.Length, Data = new MemoryStream(jpeg) } });
            return result;
        }

        public static byte[] Jpeg(int width, int height, Color color)
        {
            // Encodes a solid-colour bitmap as JPEG. The colour survives only approximately, so
            // the tests compare channels against thresholds rather than exact values.
            using (var bitmap = new Bitmap(width, height))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(color);
                var stream = new MemoryStream();
                bitmap.Save(stream, ImageFormat.Jpeg);
                // ToArray returns a copy of all written bytes whatever the stream's position.
                return stream.ToArray();
            }
        }

        public static Bitmap Decode(byte[] data)
        {
            // GDI+ keeps reading from the source stream, so the MemoryStream is left open and
            // lives as long as the returned Bitmap.
            return new Bitmap(new MemoryStream(data));
        }

        public static bool IsDark(Color c)
        {
            // Counts as near-black with a tolerance below 10 per channel, so JPEG noise in an
            // empty area still passes as dark; e.g. (3, 0, 9) is dark, (10, 0, 0) is not.
            return c.R < 10 && c.G < 10 && c.B < 10;
        }

        private void Acquire(Result result, BinaryType type, System.Collections.Generic.IEnumerable<BinaryData> data)
        {
            // PrepareTaskResult must run before any data is written. It returns the name the
            // result is stored under, which overwrites the name the caller set.
            result.Name = _control.PrepareTaskResult(result, new[] { type });
            // The sequence is enumerated lazily here, so each record's bytes are built just before
            // they are written.
            foreach (var d in data)
            {
                _control.WriteBinaryData(d);
            }
            // FinalizeResult comes only after the last write; ProjectTransferTests shows it throws
            // when the project disappeared in between.
            _control.FinalizeResult(result);
        }

        private DateTime Next()
        {
            // The assignment expression yields the new value, so each call both stores and returns
            // a time one minute after the previous one.
            return _begin = _begin.AddMinutes(1);
        }

        private static BinaryData Send(Guid resultId, BinaryType type, int session, int line, byte[] record)
        {
            // Size is the record length, and the stream starts at position 0 over exactly those
            // bytes.
            return new BinaryData { ResultId = resultId, BinaryType = type, Session = session, LineNumber = line, Size = record.Length, Data = new MemoryStream(record) };
        }

        // The stand-in line record (stubs/Scanner/DecompressedLine.cs): one return per point,
        // intensity 0.8, range as given.
        private static byte[] Line(int line, float az, float el0, float elStep, int numEl, float range)
        {
            // BinaryWriter writes little-endian. The record is the line number, a length field, a
            // zero field, then azimuth, first elevation and elevation step as floats. Then come
            // numEl points, each a float range, a ushort intensity and one zero byte.
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(line);
            // The length field is 12 bytes for the three floats plus 7 per point. For numEl = 10
            // it is 82, so with the three leading ints the whole record is 94 bytes.
            writer.Write(12 + numEl * 7);
            writer.Write(0);
            writer.Write(az);
            writer.Write(el0);
            writer.Write(elStep);
            for (var i = 0; i < numEl; i++)
            {
                writer.Write(range);
                // 0.8 × 65534 = 52427.2, which the cast truncates to 52427.
                writer.Write((ushort)(0.8 * 65534));
                writer.Write((byte)0);
            }
            return stream.ToArray();
        }

        private static int FreePort()
        {
            // The port and the next one (the control service) must both be free.
            while (true)
            {
                // Port 0 lets the OS pick a free port; trying to bind its successor then tells
                // whether that one is free as well.
                var first = new TcpListener(IPAddress.Loopback, 0);
                first.Start();
                var port = ((IPEndPoint)first.LocalEndpoint).Port;
                var second = new TcpListener(IPAddress.Loopback, port + 1);
                try
                {
                    // Start throws SocketException when port + 1 is taken; the empty catch lets
                    // the loop try another OS-picked port.
                    second.Start();
                    return port;
                }
                catch (SocketException)
                {
                }
                finally
                {
                    // Both listeners are stopped before the method returns, so the ports are
                    // released for the server to bind.
                    second.Stop();
                    first.Stop();
                }
            }
        }

        public void Dispose()
        {
            // The server is disposed first so it lets go of files in the folder before the
            // recursive delete. An IOException during the delete is ignored so cleanup cannot fail
            // a test.
            Server.Dispose();
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Preview, thumbnail and report tests, each on a fresh ScanFixture created with the test
    /// instance.
    /// </summary>
    public class PreviewTests : IDisposable
    {
        private readonly ScanFixture _f = new ScanFixture();

        public void Dispose()
        {
            _f.Dispose();
        }

        [Fact]
        public void RangeScanPreviewIsLitWhereLinesWereWritten()
        {
            var scan = _f.AcquireRangeScan();

            var preview = _f.Service.GetPreview(new PreviewRequest(scan, null, 200, 100));

            Assert.Equal(200, preview.Width);
            using (var bmp = ScanFixture.Decode(preview.Data))
            {
                Assert.Equal(new Size(200, 100), bmp.Size);
                // Lines 0..9 of 20 fill the left half of the view.
                Assert.False(ScanFixture.IsDark(bmp.GetPixel(20, 50)));
                // Row 10 near the top is still lit, because every sent line spans the whole
                // elevation range.
                Assert.False(ScanFixture.IsDark(bmp.GetPixel(80, 10)));
                Assert.True(ScanFixture.IsDark(bmp.GetPixel(150, 50)));
            }
        }

        [Fact]
        public void TargetScanPreviewShowsTheRequestedFace()
        {
            var target = _f.AcquireTargetScan();

            // Face2 selects the 6 m session; MaxWidth and MaxHeight bound the result to 640×480.
            var preview = _f.Service.GetPreview(new PreviewRequest(target, Face.Face2, 0) { MaxWidth = 640, MaxHeight = 480 });

            using (var bmp = ScanFixture.Decode(preview.Data))
            {
                Assert.Equal(new Size(640, 480), bmp.Size);
                // A pixel left of centre on the middle row must be lit by the face II data.
                Assert.False(ScanFixture.IsDark(bmp.GetPixel(100, 240)));
            }
        }

        [Fact]
        public void ImagePreviewFitsThePictureIntoTheRequestedSize()
        {
            // A 40×20 red JPEG whose declared size matches its pixels.
            var image = _f.AcquireImage(ScanFixture.Jpeg(40, 20, Color.Red), 40, 20);

            var preview = _f.Service.GetPreview(new PreviewRequest(image, 0, 100, 100));

            using (var bmp = ScanFixture.Decode(preview.Data))
            {
                // Scaled by 100/40 = 2.5, the 2:1 picture becomes 100×50, yet the preview stays
                // 100×100, so part of its height holds no picture.
                Assert.Equal(new Size(100, 100), bmp.Size);
                // R above 200 leaves room for JPEG loss at the centre of the red picture.
                Assert.True(bmp.GetPixel(50, 50).R > 200);
                // Row 5 lies above the 50-pixel band the picture fills when centred, so it is
                // dark.
                Assert.True(ScanFixture.IsDark(bmp.GetPixel(50, 5)));
            }
        }

        [Fact]
        public void InsertOrUpdateWithThumbnailStoresAPreviewOfTheScan()
        {
            // The scan is stored before the setup is inserted again, so the thumbnail can be drawn
            // from it.
            _f.AcquireRangeScan();

            _f.InsertSetup(true);

            var store = _f.Server.Store;
            var setup = store.LoadSetup(_f.ProjectId, _f.Setup.Id);
            // The reloaded setup carries the id of the thumbnail row the insert created; its bytes
            // live in a blob slice.
            var thumbnail = store.LoadThumbnail(_f.ProjectId, setup.ThumbnailId);
            using (var stream = store.GetBlobSliceStream(_f.ProjectId, thumbnail.BlobData.BlobSliceId, true))
            using (var bmp = new Bitmap(stream))
            {
                // The thumbnail is 160×80. As in the preview, x = 20 falls in the sent half and x
                // = 140 in the unsent one.
                Assert.Equal(new Size(160, 80), bmp.Size);
                Assert.False(ScanFixture.IsDark(bmp.GetPixel(20, 40)));
                Assert.True(ScanFixture.IsDark(bmp.GetPixel(140, 40)));
            }
        }

        [Fact]
        public void ReportsNameTheirSetupTargetAndTraverse()
        {
            var target = _f.AcquireTargetScan();
            // The traverse refers to the fixture's setup by id, so its report lists that setup's
            // station point STN1.
            var traverse = new Traverse { Id = Guid.NewGuid(), ProjectId = _f.ProjectId, Name = "TRV1", Date = DateTime.Now, TraverseSetups = new[] { new TraverseSetup { SetupId = _f.Setup.Id } } };
            _f.Server.Store.InsertOrUpdate(traverse);
            _f.Server.Store.Commit();
            var service = _f.Service;

            // Report labels are padded with spaces and followed by a tab, so the expected
            // substring must match that spacing exactly.
            Assert.Contains("ScanWorld:             \t SW1", service.GetSetupReport(_f.ProjectId, _f.Setup.Id));

            var report = service.GetResultReport(_f.ProjectId, _f.Setup.Id, target.Id);
            Assert.Contains("Target \"" + target.Name + "\"", report);
            Assert.Contains("ScanWorld:             \t SW1", report);
            // Face I at (3, 4, 1.5) less the target height: 5 m; face II 6 m.
            Assert.Contains(string.Format("{0,-11} \t {1,-11} \t {2,-11} \t {3,-11}", 5.0.ToString("F3"), 5.0.ToString("F3"), 6.0.ToString("F3"), (-1.0).ToString("F3")), report);

            report = service.GetTraverseReport(_f.ProjectId, traverse.Id);
            Assert.Contains("Traverse \"TRV1\"", report);
            // Easting, northing and height of STN1 formatted F3, each column padded to 11
            // characters and separated by tabs. F3 follows the current culture, the same as the
            // row it is matched against.
            Assert.Contains(string.Format("{0,-11} \t {1,-11} \t {2,-11} \t {3,-11}", "STN1", 100.0.ToString("F3"), 200.0.ToString("F3"), 10.0.ToString("F3")), report);
        }
    }
}
