/*
 * Exercises whole-project operations on real stores over temp folders: cloning to another storage
 * location, importing a project or a set of results in-process or over net.tcp, deleting at every
 * level, formatting a location and rolling back a transaction. Each test builds its stores through
 * Store and fills a project through Acquire with the control service. Stores are compared through
 * Content, which flattens setups, results and blob bytes into sorted strings. Servers a test
 * starts go into _owned and are disposed, together with the temp root, after the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Threading;
using Alrinor.Scanning;
using Alrinor.Scanning.Data;
using Xunit;

namespace Alrinor.Scanning.Tests
{
    // Clone, import, delete and format of whole projects, on the classes as the back end's start joins them.
    public class ProjectTransferTests : IDisposable
    {
        /// <summary>
        /// Fixed base port: the net.tcp import test binds its server to this port and Port + 2, so
        /// both must be free where the tests run.
        /// </summary>
        private const int Port = 18600;
        /// <summary>
        /// Per-instance temp root; xUnit creates a new instance for every test, so tests never
        /// share folders.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "xfer_" + Guid.NewGuid().ToString("N"));
        private readonly List<IDisposable> _owned = new List<IDisposable>();

        public void Dispose()
        {
            // Owned servers are disposed before the folder is deleted so they release their files;
            // a failing delete is ignored.
            _owned.ForEach(d => d.Dispose());
            try { Directory.Delete(_root, true); } catch (IOException) { }
        }

        private string Dir(string name)
        {
            // Creates the folder when missing and returns it, so using the same name twice gives
            // the same path.
            var path = Path.Combine(_root, name);
            Directory.CreateDirectory(path);
            return path;
        }

        private IScanStoreImpl Store(string internalFolder, string externalFolder = null)
        {
            // Wraps the store in the thread-safe decorator. The transaction test builds a bare
            // ScanStoreImpl instead, so it can share its FileSystemManager with a
            // ScanStoreTransaction.
            var store = new ScanStoreImplThreadSafe(new ScanStoreImpl(new FileSystemManager()));
            store.InitDataPath(StorageLocation.Internal, Dir(internalFolder));
            // External is attached only when a folder name is given; the clone tests need it as
            // the target.
            if (externalFolder != null) store.InitDataPath(StorageLocation.External, Dir(externalFolder));
            store.LoadProjectInfos();
            return store;
        }

        // A project "P" with a setup (and its thumbnail) and a range scan result of three lines, acquired through the control service.
        private static Result Acquire(IScanStoreImpl store)
        {
            var projectId = Guid.NewGuid();
            store.InsertOrUpdate(new Project { Id = projectId, Name = "P", Location = StorageLocation.Internal });
            store.Commit();
            var setup = new Setup { Id = Guid.NewGuid(), ProjectId = projectId, Name = "S1", TimeStamp = DateTime.Now, StationPoint = new Point { Id = Guid.NewGuid(), ProjectId = projectId, Name = "P1" } };
            var activity = new RangeScan { Id = Guid.NewGuid(), NumAz = 3, NumEl = 4 };
            var control = new ControlScanStoreService(store);
            // The setup insert with createThumbnail true must report success, so the project also
            // holds a thumbnail blob besides the lines.
            Assert.True(control.InsertOrUpdate(setup, new ActivityGroup("G1", new Activity[] { activity }), true));
            var result = new RangeScanResult { Id = Guid.NewGuid(), ProjectId = projectId, SetupId = setup.Id, ActivityId = activity.Id, Name = "Scan", NumAz = 3, NumEl = 4, NumReturns = 1 };
            // The prepared name replaces Name before any line is written.
            result.Name = control.PrepareTaskResult(result, new[] { BinaryType.P20RangePixiMvm });
            for (var i = 0; i < 3; i++)
            {
                var line = Enumerable.Range(0, 40).Select(b => (byte)(b + i)).ToArray();
                control.WriteBinaryData(new BinaryData { ResultId = result.Id, BinaryType = BinaryType.RangePassRawXYZAmp, LineNumber = i, Size = line.Length, Data = new MemoryStream(line) });
            }
            control.FinalizeResult(result);
            return result;
        }

        // Setups, results and the bytes of every blob of a project, comparable between stores.
        private static string[] Content(IScanStoreImpl store, Guid projectId)
        {
            // Sorting by id makes arrays from two stores comparable whatever order each store
            // enumerates in.
            var setups = store.LoadProject(projectId).Setups.OrderBy(s => s.Id).ToList();
            var results = setups.SelectMany(s => store.LoadResults(projectId, s.Id)).Select(r => r.Id + " " + r.Name).OrderBy(r => r);
            var slices = store.GetBlobSlices(projectId).OrderBy(b => b.BlobSliceId).ToList();
            // Keeps two projects without blobs from comparing equal.
            Assert.NotEmpty(slices);
            // Each blob becomes its relative path plus its bytes in Base64; Bytes disposes every
            // stream it reads.
            var blobs = slices.Select(b => b.Path + " " + Bytes(store.GetBlobSliceStream(projectId, b.BlobSliceId, true)));
            // Setups first, then results, then blobs, each block sorted on its own.
            return setups.Select(s => s.Id + " " + s.Name).Concat(results).Concat(blobs).ToArray();
        }

        private static string Bytes(Stream stream)
        {
            // Takes ownership of the stream and disposes it after copying, so callers can pass
            // streams straight from GetBlobSliceStream.
            using (stream)
            {
                var bytes = new MemoryStream();
                stream.CopyTo(bytes);
                return Convert.ToBase64String(bytes.ToArray());
            }
        }

        private static string ProjectPath(IScanStoreImpl store, Guid projectId)
        {
            var info = store.GetProjectInfo(projectId);
            // The project folder is the root of the project's storage location joined with its
            // name, through P20ProjectFormat.
            return P20ProjectFormat.GetProjectPath(store.GetStorageLocationRoot(info.Location), info.Name);
        }

        // Opening each blob file exclusively fails while any stream on it is still open.
        private static void AssertBlobFilesClosed(IScanStoreImpl store, Guid projectId)
        {
            foreach (var blob in store.GetBlobSlices(projectId))
            {
                // Disposed at once: the exclusive open itself is the whole check.
                File.Open(Path.Combine(ProjectPath(store, projectId), blob.Path), FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            }
        }

        [Fact]
        public void CloneHoldsTheSourceProjectAtTheOtherLocation()
        {
            var store = Store("int", "ext");
            var source = Acquire(store);
            // Only this Progress is inspected at the end; the second one passed to CloneProject is
            // not.
            var progress = new Progress();

            Assert.True(store.CloneProject(store.GetProjectInfo(source.ProjectId), StorageLocation.External, false, progress, new Progress(), CancellationToken.None));

            // The clone is found by name and location because the test never learns its id.
            var clone = store.LoadProjectInfos().Single(p => p.Name == "P" && p.Location == StorageLocation.External);
            // Equal content means the same setups, results, relative blob paths and blob bytes.
            Assert.Equal(Content(store, source.ProjectId), Content(store, clone.Id));
            // Progress reaching TaskEnd shows the clone reported completion.
            Assert.Equal(progress.TaskEnd, progress.TaskProgress);
        }

        [Fact]
        public void CancelledCloneReportsFalseAndCopiesNothing()
        {
            var store = Store("int", "ext");
            var source = Acquire(store);

            // The token is cancelled before the call, so the clone must stop before writing
            // anything and return false.
            Assert.False(store.CloneProject(store.GetProjectInfo(source.ProjectId), StorageLocation.External, false, new Progress(), new Progress(), new CancellationToken(true)));
            // Dir also creates ext when missing; it must contain no entry at all.
            Assert.Empty(Directory.GetFileSystemEntries(Dir("ext")));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ImportHoldsTheSourceProject(bool overNetTcp)
        {
            IScanStoreImpl sourceStore;
            IScanStore source;
            if (overNetTcp)
            {
                // Over net.tcp the source is a ScanStoreServer on Port and Port + 2, and the
                // destination reads it through a WCF channel.
                var server = new ScanStoreServer(Dir("src"), Port, Port + 2, IPAddress.Loopback);
                // Registered so Dispose shuts the server down even when an assertion fails.
                _owned.Add(server);
                sourceStore = server.Store;
                var binding = ScanStoreFactory.GetNetTcpBinding();
                source = new ChannelFactory<IScanStore>(binding, new EndpointAddress(ScanStoreFactory.GetServiceUrl("127.0.0.1", Port, binding))).CreateChannel();
            }
            else
            {
                sourceStore = Store("src");
                // In-process, the service wraps the source store directly.
                source = new ScanStoreService(sourceStore);
            }
            // The project is filled through the source store in both variants, so each serves the
            // same kind of data.
            var result = Acquire(sourceStore);
            var dest = Store("dst");

            // The destination pulls the project by id from the source service into its Internal
            // location.
            Assert.True(dest.ImportProject(result.ProjectId, source, StorageLocation.Internal, false, new Progress(), CancellationToken.None));

            if (!overNetTcp) AssertBlobFilesClosed(sourceStore, result.ProjectId); // Mono's service host does not dispose the streams it sends
            Assert.Equal(Content(sourceStore, result.ProjectId), Content(dest, result.ProjectId));
        }

        [Fact]
        public void ImportResultsCopiesResultsWithSetupActivityAndBlobs()
        {
            var sourceStore = Store("src");
            var result = Acquire(sourceStore);
            var source = new ScanStoreService(sourceStore);
            var dest = Store("dst");

            // Imports only the setup's results; the destination has to create the setup, activity
            // and blobs they refer to.
            Assert.True(dest.ImportResults(source, source.GetResults(result.ProjectId, result.SetupId), new Progress(), CancellationToken.None));

            AssertBlobFilesClosed(sourceStore, result.ProjectId);
            Assert.Equal(Content(sourceStore, result.ProjectId), Content(dest, result.ProjectId));
            // The activity comes back with its concrete type.
            Assert.IsType<RangeScan>(dest.LoadActivity(result.ProjectId, result.ActivityId));
        }

        [Fact]
        public void ImportResultsFailsWhenABlobCannotBeWritten()
        {
            var sourceStore = Store("src");
            var result = Acquire(sourceStore);
            var source = new ScanStoreService(sourceStore);
            var dest = Store("dst");
            // Takes one written line blob of the source to learn the relative path the import will
            // write to.
            var blob = sourceStore.GetBlobSlices(result.ProjectId).First(b => b.BinaryType == BinaryType.RangePassRawXYZAmp);
            Directory.CreateDirectory(Path.Combine(P20ProjectFormat.GetProjectPath(Dir("dst"), "P"), blob.Path)); // a folder in the file's place

            // In .NET, opening a file over an existing directory throws
            // UnauthorizedAccessException, and ImportResults lets it propagate.
            Assert.Throws<UnauthorizedAccessException>(() => dest.ImportResults(source, source.GetResults(result.ProjectId, result.SetupId), new Progress(), CancellationToken.None));
        }

        [Fact]
        public void FinalizeResultReportsAResultItCouldNotStore()
        {
            var store = Store("int");
            var first = Acquire(store);
            var control = new ControlScanStoreService(store);
            // A second result on the first result's setup and activity, prepared and partly
            // written like a running scan.
            var result = new RangeScanResult { Id = Guid.NewGuid(), ProjectId = first.ProjectId, SetupId = first.SetupId, ActivityId = first.ActivityId, Name = "Scan", NumAz = 3, NumEl = 4, NumReturns = 1 };
            result.Name = control.PrepareTaskResult(result, new[] { BinaryType.P20RangePixiMvm });
            control.WriteBinaryData(new BinaryData { ResultId = result.Id, BinaryType = BinaryType.RangePassRawXYZAmp, LineNumber = 0, Size = 40, Data = new MemoryStream(new byte[40]) });

            store.DeleteProject(first.ProjectId, false); // by another client during the scan

            // Any exception type passes; the only check is that finalizing fails.
            Assert.ThrowsAny<Exception>(() => control.FinalizeResult(result));
        }

        [Fact]
        public void ATransactionReleasesItsScanBlobsAndKeepsADeletedProjectOnRollback()
        {
            var manager = new FileSystemManager();
            // Store and transaction share one manager, so the transaction sees the projects the
            // store loaded.
            var store = new ScanStoreImpl(manager);
            store.InitDataPath(StorageLocation.Internal, Dir("int"));
            store.LoadProjectInfos();
            var result = Acquire(store);
            var tx = new ScanStoreTransaction(manager);

            // An unknown slice id reads as an empty array.
            Assert.Equal(0, tx.GetBlobData(result.ProjectId, Guid.NewGuid(), 0, 16).Length);
            // A scan blob is opened and the project deleted inside the transaction, which is then
            // disposed without a commit.
            tx.OpenScanBlob(result.ProjectId, result.Id);
            tx.DeleteProject(result.ProjectId, false);
            // Disposing without a commit must roll back: the project still exists and the scan
            // blob files are closed again.
            tx.Dispose();

            Assert.NotNull(store.GetProjectInfo(result.ProjectId));
            AssertBlobFilesClosed(store, result.ProjectId);
        }

        [Fact]
        public void DeleteProjectRemovesItsFolder()
        {
            var store = Store("int");
            var result = Acquire(store);
            // The path is taken before the delete, while the project info still exists.
            var path = ProjectPath(store, result.ProjectId);

            store.DeleteProject(result.ProjectId, false);

            Assert.False(Directory.Exists(path));
            Assert.Null(store.GetProjectInfo(result.ProjectId));
        }

        [Fact]
        public void DeleteSetupRemovesItsFolder()
        {
            var store = Store("int");
            var result = Acquire(store);
            var setup = store.LoadSetup(result.ProjectId, result.SetupId);
            // The setup folder, relative to the project folder, is built from the station point
            // name and the setup name.
            var path = Path.Combine(ProjectPath(store, result.ProjectId), P20ProjectFormat.GetSetupPath(setup.StationPoint.Name, setup.Name));
            Assert.True(Directory.Exists(path));

            store.DeleteSetup(result.ProjectId, result.SetupId, false);

            Assert.False(Directory.Exists(path));
            Assert.Null(store.LoadSetup(result.ProjectId, result.SetupId));
        }

        [Fact]
        public void DeleteResultRemovesItsBlobFiles()
        {
            var store = Store("int");
            var result = Acquire(store);
            // Only the line blobs Acquire wrote are checked, not the thumbnail blob.
            var files = store.GetBlobSlices(result.ProjectId).Where(b => b.BinaryType == BinaryType.RangePassRawXYZAmp)
                .Select(b => Path.Combine(ProjectPath(store, result.ProjectId), b.Path)).ToList();
            Assert.NotEmpty(files);

            store.DeleteResult(result.ProjectId, result.Id, false);

            Assert.All(files, f => Assert.False(File.Exists(f)));
            Assert.Null(store.LoadResult(result.ProjectId, result.Id));
        }

        [Fact]
        public void DeleteProjectsEmptiesTheLocation()
        {
            var store = Store("int");
            Acquire(store);

            store.DeleteProjects(StorageLocation.Internal);

            Assert.Empty(store.LoadProjectInfos());
            // Both the project list and the location's folder must end up empty.
            Assert.Empty(Directory.GetFileSystemEntries(Dir("int")));
        }

        [Fact]
        public void FormatPartitionEmptiesTheLocation()
        {
            var store = Store("int");
            var result = Acquire(store);
            var progress = new Progress();

            // FormatPartition reports through this Progress, which must reach TaskEnd.
            store.FormatPartition(StorageLocation.Internal, progress);

            Assert.Null(store.LoadProject(result.ProjectId));
            Assert.Empty(store.LoadProjectInfos());
            Assert.Empty(Directory.GetFileSystemEntries(Dir("int")));
            Assert.Equal(progress.TaskEnd, progress.TaskProgress);
        }
    }
}
