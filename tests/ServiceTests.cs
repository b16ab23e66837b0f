/*
 * Runs end-to-end tests against a ScanStoreServer hosted in a fresh temporary folder on three
 * consecutive loopback ports: IScanStore on the first, IControlScanStore on the next and the
 * binary RPC listener on the third. The constructor starts the server and commits a project
 * straight into its store. Each test then registers a setup and range-scan activity over WCF,
 * writes three scan lines either through IControlScanStore or as raw RPC frames, and reads them
 * back through IScanStore. Every client channel factory is recorded so Stop can abort it before
 * the server is disposed.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Alrinor.Scanning;
using Alrinor.Scanning.ControlScanStoreBinaryRpc;
using Alrinor.Scanning.Data;
using Xunit;

namespace Alrinor.Scanning.Tests
{
    // The back end as the start program joins it (ScanStoreServer), reached on 127.0.0.1 ports.
    public class ServiceTests : IDisposable
    {
        /// <summary>
        /// Written as the first and last eight bytes of every RPC frame, and expected back as the
        /// server's reply to a finalize frame.
        /// </summary>
        private const ulong Magic = 4822678189205111UL;
        /// <summary>
        /// Sets the activity's NumAz and the result's NumScannedLines and bounds every line loop,
        /// so all of them change together.
        /// </summary>
        private const int NumLines = 3;
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "svc_" + Guid.NewGuid().ToString("N"));
        private readonly int _port;
        private readonly int _rpcPort;
        private ScanStoreServer _server;
        private readonly System.Collections.Generic.List<ICommunicationObject> _factories = new System.Collections.Generic.List<ICommunicationObject>();
        private readonly Guid _projectId = Guid.NewGuid();
        private readonly Setup _setup;
        private readonly RangeScan _activity;

        public ServiceTests()
        {
            _port = FreePort(3); // IScanStore, IControlScanStore (port + 1), binary RPC
            _rpcPort = _port + 2;
            _server = Start();
            // Only the project is stored here; the setup and activity are just built and reach the
            // server later through Prepare.
            _server.Store.InsertOrUpdate(new Project { Id = _projectId, Name = "Svc", Location = StorageLocation.Internal });
            _server.Store.Commit();
            _setup = new Setup { Id = Guid.NewGuid(), ProjectId = _projectId, Name = "S1", TimeStamp = DateTime.Now, StationPoint = new Point { Id = Guid.NewGuid(), ProjectId = _projectId, Name = "P1" } };
            _activity = new RangeScan { Id = Guid.NewGuid(), NumAz = NumLines, NumEl = 4 };
        }

        public void Dispose()
        {
            Stop();
            // An IOException from the delete is swallowed so teardown cannot fail a test whose
            // asserts already ran.
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }

        // Open client channels would hold the hosts' Close until it times out.
        private void Stop()
        {
            // Abort does not wait on the server, and clearing the list keeps a restarted server
            // from inheriting stale factories.
            _factories.ForEach(f => f.Abort());
            _factories.Clear();
            _server.Dispose();
        }

        private ScanStoreServer Start()
        {
            // The same folder and ports are reused, so a Start after Stop reopens the data written
            // before it.
            return new ScanStoreServer(_folder, _port, _rpcPort, IPAddress.Loopback);
        }

        /// <summary>
        /// Returns the first of count consecutive free loopback ports: the OS picks the first via
        /// port 0, the rest are bound explicitly, and a SocketException on any of them restarts the
        /// search. For count 3 and an OS pick of 50000, ports 50001 and 50002 are tried and 50000
        /// is returned.
        /// </summary>
        private static int FreePort(int count)
        {
            while (true)
            {
                var listeners = Enumerable.Range(0, count).Select(i => (TcpListener)null).ToArray();
                try
                {
                    listeners[0] = new TcpListener(IPAddress.Loopback, 0);
                    listeners[0].Start();
                    var port = ((IPEndPoint)listeners[0].LocalEndpoint).Port;
                    for (var i = 1; i < count; i++)
                    {
                        listeners[i] = new TcpListener(IPAddress.Loopback, port + i);
                        listeners[i].Start();
                    }
                    return port;
                }
                catch (SocketException)
                {
                }
                finally
                {
                    // Listeners are stopped on success too, so the ports are free for the server
                    // once the number is returned.
                    foreach (var l in listeners.Where(l => l != null)) l.Stop();
                }
            }
        }

        /// <summary>
        /// The binding is built once and given to both the factory and the URL builder, so the
        /// address matches the binding the channel uses.
        /// </summary>
        private T Client<T>(Func<System.ServiceModel.Channels.Binding> binding, Func<int, System.ServiceModel.Channels.Binding, string> url, int port)
        {
            var b = binding();
            var factory = new ChannelFactory<T>(b, new EndpointAddress(url(port, b)));
            _factories.Add(factory);
            return factory.CreateChannel();
        }

        private IControlScanStore Control()
        {
            return Client<IControlScanStore>(ControlScanStoreFactory.GetNetTcpBinding, (p, b) => ControlScanStoreFactory.GetServiceUrl("127.0.0.1", p, b), _port + 1);
        }

        private IScanStore Store()
        {
            return Client<IScanStore>(ScanStoreFactory.GetNetTcpBinding, (p, b) => ScanStoreFactory.GetServiceUrl("127.0.0.1", p, b), _port);
        }

        // One line record of the scan-line stand-in (stubs/Scanner/DecompressedLine.cs): 4 points, 1 return.
        private static byte[] Line(int i)
        {
            // Builds a 52-byte record: the int i, the int 40 (the length of the three floats plus
            // four 7-byte points written after the next zero), an int zero, three floats, and four
            // points each made of a float, a ushort and a byte.
            var data = new MemoryStream();
            var w = new BinaryWriter(data);
            w.Write(i);
            w.Write(12 + 4 * 7);
            w.Write(0);
            w.Write(0.1f * i);
            w.Write(-0.5f);
            w.Write(0.25f);
            for (var k = 0; k < 4; k++)
            {
                w.Write(5f + k);
                w.Write((ushort)(10000 * k));
                w.Write((byte)0);
            }
            return data.ToArray();
        }

        // Setup and activity over WCF, then a prepared range scan result.
        private RangeScanResult Prepare(IControlScanStore control)
        {
            // Both the registration and the disk-space check must return true before a result is
            // prepared.
            Assert.True(control.InsertOrUpdate(_setup, new ActivityGroup("G1", new Activity[] { _activity }), true));
            Assert.True(control.HasSufficientDiskSpace(_projectId, new Activity[] { _activity }));
            var result = new RangeScanResult { Id = Guid.NewGuid(), ProjectId = _projectId, SetupId = _setup.Id, ActivityId = _activity.Id, Name = "Scan", NumAz = NumLines, NumEl = 4, NumReturns = 1, NumScannedLines = NumLines };
            // The name returned by the server is kept on the result; the wrong-magic test searches
            // for files starting with it.
            result.Name = control.PrepareTaskResult(result, new[] { BinaryType.P20RangeMvm });
            return result;
        }

        private RangeScanResult AcquireOverWcf()
        {
            var control = Control();
            var result = Prepare(control);
            for (var i = 0; i < NumLines; i++)
            {
                var line = Line(i);
                control.WriteBinaryData(new BinaryData { ResultId = result.Id, BinaryType = BinaryType.RangePassTimestamp, LineNumber = i, Size = line.Length, Data = new MemoryStream(line) });
            }
            control.FinalizeResult(result);
            return result;
        }

        private byte[] ReadSlice(IScanStore store, Guid resultId)
        {
            // Single fails the test unless the project holds exactly one RangePassTimestamp slice.
            var slice = store.GetBlobSlices(_projectId).Single(s => s.BinaryType == BinaryType.RangePassTimestamp);
            var bytes = new MemoryStream();
            store.GetBlobSliceStream(_projectId, slice.BlobSliceId).CopyTo(bytes);
            return bytes.ToArray();
        }

        // The slice file ends with the lines in the order they came, then a 13-byte footer.
        private static void AssertEndsWithTheLines(byte[] data)
        {
            // With three 52-byte records the expected tail is 156 bytes, so for a slice of L bytes
            // it starts at L - 169.
            var lines = Enumerable.Range(0, NumLines).SelectMany(Line).ToArray();
            var tail = new byte[lines.Length];
            Array.Copy(data, data.Length - 13 - lines.Length, tail, 0, lines.Length);
            Assert.Equal(lines, tail);
        }

        [Fact]
        public void RangeScanAcquiredOverWcfIsReadBackAfterRestart()
        {
            var result = AcquireOverWcf();
            // The restart on the same folder means the asserts below can only pass from what the
            // server persisted.
            Stop();
            _server = Start();

            var store = Store();
            Assert.Contains(store.GetResults(_projectId, _setup.Id), r => r.Id == result.Id && r.Name == result.Name);
            AssertEndsWithTheLines(ReadSlice(store, result.Id));
        }

        /// <summary>
        /// The leading magic can be overridden, but the trailing value is always the constant
        /// Magic.
        /// </summary>
        private static void WriteFrame(BinaryWriter writer, MethodType method, Action<BinaryWriter> payload, ulong magic = Magic)
        {
            writer.Write(magic);
            writer.Write((ushort)0);
            writer.Write((ushort)method);
            payload(writer);
            writer.Write(Magic);
            writer.Flush();
        }

        private static void WriteLine(BinaryWriter w, Guid resultId, int i)
        {
            var line = Line(i);
            w.Write(resultId.ToByteArray());
            w.Write((int)BinaryType.RangePassTimestamp);
            w.Write(0);
            w.Write(i);
            w.Write(0L);
            w.Write(1L);
            w.Write(line.Length);
            w.Write(line);
        }

        [Fact]
        public void RangeScanLinesSentOverBinaryRpcAreStored()
        {
            var control = Control();
            var result = Prepare(control);
            using (var client = new TcpClient("127.0.0.1", _rpcPort))
            {
                var stream = client.GetStream();
                var writer = new BinaryWriter(stream);
                for (var i = 0; i < NumLines; i++)
                {
                    // The payload delegate runs inside WriteFrame before the loop advances, so
                    // each frame carries its own i.
                    WriteFrame(writer, MethodType.WriteBinaryData, w => WriteLine(w, result.Id, i));
                }
                WriteFrame(writer, MethodType.FinalizeResult, w => { });
                // Reading the reply blocks until the server answers the finalize frame, so the WCF
                // FinalizeResult below follows the RPC lines.
                Assert.Equal(Magic, new BinaryReader(stream).ReadUInt64());
            }
            control.FinalizeResult(result);

            AssertEndsWithTheLines(ReadSlice(Store(), result.Id));
        }

        [Fact]
        public void WrongMagicEndsTheConnectionAndStoresNothing()
        {
            var result = Prepare(Control());
            using (var client = new TcpClient("127.0.0.1", _rpcPort))
            {
                // Sent in one piece: the server may close as soon as it has read the magic.
                var frame = new MemoryStream();
                WriteFrame(new BinaryWriter(frame), MethodType.WriteBinaryData, w => WriteLine(w, result.Id, 0), Magic + 1);
                var stream = client.GetStream();
                stream.Write(frame.ToArray(), 0, (int)frame.Length);
                stream.ReadTimeout = 5000;
                try
                {
                    // A zero-byte read means the server closed the connection; the timeout set
                    // above bounds the wait.
                    Assert.Equal(0, stream.Read(new byte[8], 0, 8));
                }
                catch (IOException e) when (e.InnerException is SocketException && ((SocketException)e.InnerException).SocketErrorCode == SocketError.ConnectionReset)
                {
                    // closed with unread data
                }
            }
            // No file named with the prepared name and an underscore may exist anywhere in the
            // data folder.
            Assert.Empty(Directory.GetFiles(_folder, result.Name + "_*", SearchOption.AllDirectories));
        }

        [Fact]
        public void EveryReadOfIScanStoreAnswersFromTheStore()
        {
            var result = AcquireOverWcf();
            // Registering the same setup again must still succeed, and the Single below checks
            // that it left one setup, not two.
            Assert.True(Control().InsertOrUpdate(_setup, new ActivityGroup("G1", new Activity[] { _activity }), true));
            var store = Store();

            Assert.Contains(store.GetProjects(), p => p.Id == _projectId);
            var info = store.GetProjectInfo(_projectId);
            Assert.Equal("Svc", info.Name);
            Assert.Equal(_setup.Id, store.GetProject(_projectId).Setups.Single().Id);
            var setup = store.GetSetup(_projectId, _setup.Id);
            Assert.Equal("S1", setup.Name);
            Assert.IsType<RangeScan>(store.GetActivity(_projectId, _activity.Id));
            Assert.NotNull(store.GetThumbnail(_projectId, setup.ThumbnailId));
            Assert.NotNull(store.GetUserIntensityMaps(_projectId));

            var projectFile = new MemoryStream();
            // Guid.Empty as the slice id yields the project file, which must not be empty; an
            // unknown id must raise a ScanStoreFault.
            store.GetBlobSliceStream(_projectId, Guid.Empty).CopyTo(projectFile);
            Assert.True(projectFile.Length > 0);
            Assert.Throws<FaultException<ScanStoreFault>>(() => store.GetBlobSliceStream(_projectId, Guid.NewGuid()));

            var slice = store.GetBlobSlices(_projectId).Single(s => s.BinaryType == BinaryType.RangePassTimestamp);
            var file = new MemoryStream();
            // The slice path is relative to the project folder, so reading it as a plain file must
            // give the same bytes as the slice stream.
            store.GetFileStream(Path.Combine(P20ProjectFormat.GetProjectFolder(info.Name), slice.Path)).CopyTo(file);
            Assert.True(ReadSlice(store, result.Id).SequenceEqual(file.ToArray()));
            Assert.Throws<FaultException<ScanStoreFault>>(() => store.GetFileStream("missing.bin"));

            var stored = (RangeScanResult)store.GetResults(_projectId, _setup.Id).Single(r => r.Id == result.Id);
            // The change is made on the copy read back and sent through Update; the reread shows
            // it was stored.
            stored.Error = "checked";
            store.Update(stored);
            Assert.Equal("checked", store.GetResults(_projectId, _setup.Id).Single(r => r.Id == result.Id).Error);
        }
    }
}
