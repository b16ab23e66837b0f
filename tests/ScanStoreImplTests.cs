/*
 * Checks ScanStoreImpl against real folders by writing a project that holds one of each kind of
 * row and blob file, then reopening it with a new store to prove everything is read back from
 * disk. Other tests delete every kind, roll back added blobs, merge the commits of two stores on
 * one manager and rename projects. More of them recover from damaged project files, attach and
 * detach an external location and estimate disk space. Open always builds a fresh store and
 * FileSystemManager over the same int folder, so a second Open sees only what the first persisted.
 * Fill runs before the tests that read its Filled handles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alrinor.Scanning;
using Alrinor.Scanning.Data;
using Alrinor.Scanning.Measurement;
using Xunit;

namespace Alrinor.Scanning.Tests
{
    // The scan store over a FileSystemManager, as the start program creates it, on temp folders.
    public class ScanStoreImplTests : IDisposable
    {
        /// <summary>
        /// Per-instance temp folder; int below it is the Internal location, and ext, where a test
        /// creates it, the External one.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ssi_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// All filled data goes into one project with this id, named Proj, so ProjectPath() points
        /// at its folder.
        /// </summary>
        private readonly Guid _projectId = Guid.NewGuid();

        public void Dispose()
        {
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }

        private ScanStoreImpl Open()
        {
            // The Internal folder must exist before InitDataPath; CreateDirectory does nothing
            // when it already does.
            Directory.CreateDirectory(Path.Combine(_folder, "int"));
            var store = new ScanStoreImpl(new FileSystemManager());
            store.InitDataPath(StorageLocation.Internal, Path.Combine(_folder, "int"));
            store.LoadProjectInfos();
            return store;
        }

        private string ProjectPath(string name = "Proj")
        {
            // Project folders are named after the project and sit directly under int.
            return Path.Combine(_folder, "int", name);
        }

        private static BlobSliceData Blob(string path, BinaryType type = BinaryType.RangePassRawXYZAmp)
        {
            // A blob with a new slice id and a path relative to the project folder; WriteFile
            // creates the file itself later.
            return new BlobSliceData { BlobSliceId = Guid.NewGuid(), BinaryType = type, Path = path };
        }

        private static void WriteFile(ScanStoreImpl store, Guid projectId, BlobSliceData blob)
        {
            // The stream opened with false receives exactly 3 bytes and is closed, and the reload
            // test checks that Length of 3.
            using (var stream = store.GetBlobSliceStream(projectId, blob.BlobSliceId, false))
            {
                stream.Write(new byte[] { 1, 2, 3 }, 0, 3);
            }
        }

        // Everything a project can hold, committed through the store.
        private class Filled
        {
            /// <summary>
            /// Handles to the filled rows, so tests can address them by id after reopening.
            /// </summary>
            public Setup Setup, Setup2;
            public Point Spare;
            public RangeScan Activity;
            public RangeScanResult Scan;
            public TargetScanResult Target;
            public ImageScanResult Image;
            public CalculateSetupResult Calculation;
            public Traverse Traverse;
            public Tag Tag;
            public Thumbnail Thumbnail;
            public Bundle Bundle;
            public EnvironmentalCorrection Correction;
        }

        private Filled Fill(ScanStoreImpl store)
        {
            var f = new Filled();
            // The project row comes first; everything below refers to it through _projectId.
            store.InsertOrUpdate(new Project { Id = _projectId, Name = "Proj", Location = StorageLocation.Internal, Creator = "me", Description = "d", Date = new DateTime(2020, 1, 2) });
            var p1 = new Point { Id = Guid.NewGuid(), ProjectId = _projectId, Name = "P1", CurrentCoordinate = new Coordinate { Easting = 10, Northing = 20, Height = 3 } };
            // Setup S1 on station P1 carries the method, height, orientation and GPS fields that
            // the reload test reads back.
            f.Setup = new Setup { Id = Guid.NewGuid(), ProjectId = _projectId, Name = "S1", StationPoint = p1, TimeStamp = new DateTime(2020, 1, 3), Method = SetupMethod.KnownBacksight, HeightOverPoint = 1.5, Orientation = 0.25, InstrumentSerialNr = "123", LastGpsPosition = new GpsPosition { Latitude = 47.5, Longitude = 9.25, Source = "GNSS", ReceivedTime = new DateTime(2020, 1, 3) } };
            // S2 has only a bare station point; it is the far end of the link, the setup pose and
            // the second traverse setup.
            f.Setup2 = new Setup { Id = Guid.NewGuid(), ProjectId = _projectId, Name = "S2", StationPoint = new Point { Id = Guid.NewGuid(), ProjectId = _projectId, Name = "P2" }, TimeStamp = new DateTime(2020, 1, 4) };
            store.InsertOrUpdate(f.Setup);
            store.InsertOrUpdate(f.Setup2);
            // A point that belongs to no setup, so DeletePoint is expected to remove it.
            f.Spare = new Point { Id = Guid.NewGuid(), ProjectId = _projectId, Name = "P3", CurrentCoordinate = new Coordinate { Easting = 1 } };
            store.InsertOrUpdate(f.Spare);
            f.Activity = new RangeScan { Id = Guid.NewGuid(), NumAz = 100, NumEl = 50, RangeScanMode = RangeScanMode.Range270Meter };
            // Activities are stored per project, inside an activity group.
            store.InsertOrUpdate(_projectId, new ActivityGroup("G", new Activity[] { f.Activity }));

            // Window centre (1, 0.5): the reload test reads back El = 0.5, and the scan's own
            // correction keeps Temperature 20.
            f.Scan = new RangeScanResult { Id = Guid.NewGuid(), ProjectId = _projectId, SetupId = f.Setup.Id, ActivityId = f.Activity.Id, Name = "Scan-1", NumAz = 100, NumEl = 50, Quality = 2, Window = new SensorWindow(new SensorDirection(1, 0.5), 2, 1), EnvironmentalCorrection = new EnvironmentalCorrection { Temperature = 20 } };
            // Slice 0 points at a .rgs file under the P1_S1 folder, the folder the delete test
            // expects DeleteSetup of S1 to remove.
            f.Scan._ScanSlices[0] = new RangeScanSlice { DataIndex = 0, BlobSliceData = Blob(Path.Combine("P1_S1", "Scan_R", "0.rgs")) };
            f.Scan.Lwpos = new Dictionary<LwpoType, Lwpo> { { LwpoType.Calib, new Lwpo { LwpoType = LwpoType.Calib, BlobSliceData = Blob(Path.Combine("P1_S1", "Scan_R", "S_Calib.lwpo"), BinaryType.LwpoCalib) } } };
            f.Target = new TargetScanResult { Id = Guid.NewGuid(), ProjectId = _projectId, SetupId = f.Setup.Id, Name = "Target-1", Face = Face.Both, Target = new Target { Id = "T1", Height = 1, TotalHeight = 1.2 }, MeasuredCenterFaceI = new SensorVector(1, 2, 3), MeasuredCenterFaceII = new SensorVector(4, 5, 6), CenterFaceI = new Coordinate { Easting = 7 } };
            f.Image = new ImageScanResult { Id = Guid.NewGuid(), ProjectId = _projectId, SetupId = f.Setup.Id, Name = "Image-1", Pictures = new[] { new Picture { Index = 0, Name = "pic", Width = 64, Height = 48, Center = new Direction(0.1, 0.2), Blob = Blob(Path.Combine("P1_S1", "Image_R", "0.jpg"), BinaryType.ImageFileJpg) } } };
            // The backsight refers to f.Target, so GetBacksights can return it with that scan's
            // id.
            f.Calculation = new CalculateSetupResult { Id = Guid.NewGuid(), ProjectId = _projectId, SetupId = f.Setup.Id, Name = "Calc-1", Backsights = new[] { new Backsight { Target = new Target { Id = "T1" }, Scan = f.Target, MeasuredCenter = new Coordinate { Easting = 5 }, Delta = new Coordinate { Easting = 0.01 }, UsedForCalculation = true } } };
            foreach (var result in new Result[] { f.Scan, f.Target, f.Image, f.Calculation })
            {
                store.InsertOrUpdate(result);
            }

            // Each blob given a path above gets its 3-byte file written here.
            foreach (var blob in new[] { f.Scan._ScanSlices[0].BlobSliceData, f.Scan.Lwpos[LwpoType.Calib].BlobSliceData, f.Image.Pictures[0].Blob })
            {
                WriteFile(store, _projectId, blob);
            }

            f.Traverse = new Traverse { Id = Guid.NewGuid(), ProjectId = _projectId, Name = "Tr", State = TraverseState.Closed, LastStationIdx = 1, TraverseSetups = new[] { new TraverseSetup { SetupId = f.Setup.Id, CanClose = true }, new TraverseSetup { SetupId = f.Setup2.Id } } };
            store.InsertOrUpdate(f.Traverse);
            // No path or slice id is set on this blob. InsertTagBlob runs before WriteFile, and
            // later lines read f.Tag.Blob.Path and BlobSliceId from this same object.
            f.Tag = new Tag { Id = Guid.NewGuid(), ProjectId = _projectId, Blob = new BlobSliceData { BinaryType = BinaryType.JPG } };
            store.InsertOrUpdate(f.Tag);
            store.InsertTagBlob(f.Tag);
            WriteFile(store, _projectId, f.Tag.Blob);
            f.Thumbnail = new Thumbnail { Id = Guid.NewGuid(), ProjectId = _projectId, BlobData = new BlobSliceData { BinaryType = BinaryType.JPG } };
            store.InsertOrUpdate(f.Thumbnail);
            store.InsertThumbnailBlob(f.Thumbnail);
            WriteFile(store, _projectId, f.Thumbnail.BlobData);
            // A link from S1 to S2, later loaded and deleted by both setup ids.
            store.InsertOrUpdate(_projectId, new Link { FromSetupId = f.Setup.Id, ToSetupId = f.Setup2.Id });
            f.Bundle = new Bundle { Id = Guid.NewGuid(), ProjectId = _projectId };
            store.InsertOrUpdate(f.Bundle);
            store.InsertOrUpdate(_projectId, new SetupPose { SetupId = f.Setup2.Id });
            // Keyed by the scan's id, which DeleteUserIntensityMap later uses.
            store.InsertOrUpdate(_projectId, new UserIntensityMap { Id = f.Scan.Id, X1 = 0.25f, Y1 = 0.5f, X2 = 0.75f, Y2 = 0.8f });
            f.Correction = new EnvironmentalCorrection { Temperature = 25, Pressure = 900, AtmosphericCorrection = 3 };
            store.InsertOrUpdate(_projectId, f.Correction);
            // One commit covers every insert above and must report success.
            Assert.True(store.Commit());
            return f;
        }

        [Fact]
        public void InitDataPathFindsTheProjectsInTheFolder()
        {
            // Filled through one store and read through another, so only data on disk counts.
            Fill(Open());

            var store = Open();
            var info = store.LoadProjectInfos().Single();

            Assert.Equal(_projectId, info.Id);
            Assert.Equal("Proj", info.Name);
            Assert.Equal(StorageLocation.Internal, info.Location);
            // The project file is Project.prj inside the project folder.
            Assert.True(File.Exists(Path.Combine(ProjectPath(), "Project.prj")));
            Assert.Equal(info.Id, store.LoadProject(_projectId).Id);
        }

        [Fact]
        public void AFilledProjectReadsBackFromANewStore()
        {
            var f = Fill(Open());

            var store = Open();
            var project = store.LoadProject(_projectId);
            // Setups come back in the order S1, S2.
            Assert.Equal(new[] { "S1", "S2" }, project.Setups.Select(s => s.Name));
            Assert.Equal("me", project.Creator);
            var setup = store.LoadSetup(_projectId, f.Setup.Id);
            Assert.Equal(SetupMethod.KnownBacksight, setup.Method);
            Assert.Equal(1.5, setup.HeightOverPoint);
            Assert.Equal("GNSS", setup.LastGpsPosition.Source);
            Assert.Equal(20, setup.StationPoint.Northing);
            Assert.Equal("P3", store.LoadPoint(_projectId, f.Spare.Id).Name);
            Assert.Equal(RangeScanMode.Range270Meter, ((RangeScan)store.LoadActivity(_projectId, f.Activity.Id)).RangeScanMode);

            var results = store.LoadResults(_projectId, f.Setup.Id);
            // S1 holds four results: scan, target, image and calculation.
            Assert.Equal(4, results.Length);
            var scan = (RangeScanResult)store.LoadResult(_projectId, f.Scan.Id);
            Assert.Equal(f.Scan._ScanSlices[0].BlobSliceData.Path, scan.ScanSlices.Single().BlobSliceData.Path);
            // The 3 matches the bytes WriteFile wrote to the slice file.
            Assert.Equal(3, scan.ScanSlices[0].BlobSliceData.Length);
            Assert.NotNull(scan.Lwpos[LwpoType.Calib].BlobSliceData);
            Assert.Equal(20, scan.EnvironmentalCorrection.Temperature);
            Assert.Equal(0.5, scan.Window.Center.El);
            var target = (TargetScanResult)store.LoadResult(_projectId, f.Target.Id);
            Assert.Equal(Face.Both, target.Face);
            Assert.Equal(5, target.MeasuredCenterFaceII.Y);
            // Compared to 9 decimal places.
            Assert.Equal(1.2, target.Target.TotalHeight, 9);
            Assert.Equal(64, ((ImageScanResult)store.LoadResult(_projectId, f.Image.Id)).Pictures.Single().Width);
            var backsight = store.GetBacksights(_projectId, f.Setup.Id).Single();
            Assert.Equal(f.Target.Id, backsight.Scan.Id);
            Assert.Equal(0.01, backsight.Delta.Easting, 9);

            var traverse = store.LoadTraverse(_projectId, f.Traverse.Id);
            Assert.Equal(new[] { f.Setup.Id, f.Setup2.Id }, traverse.TraverseSetups.Select(t => t.SetupId));
            Assert.Equal(TraverseState.Closed, traverse.State);
            Assert.Equal(3, store.LoadTag(_projectId, f.Tag.Id).Blob.Length);
            Assert.NotNull(store.LoadThumbnail(_projectId, f.Thumbnail.Id).BlobData);
            Assert.NotNull(store.LoadLink(_projectId, f.Setup.Id, f.Setup2.Id));
            Assert.Equal(f.Bundle.Id, store.LoadBundles(_projectId).Single().Id);
            Assert.NotNull(store.LoadSetupPose(_projectId, f.Setup2.Id));
            Assert.Equal(0.8f, store.LoadUserIntensityMaps(_projectId).Single().Y2);
            // Equal on the correction object relies on its equality, because the reloaded instance
            // is a different object.
            Assert.Equal(f.Correction, store.LoadEnvironmentalCorrection(_projectId));
        }

        [Fact]
        public void DeletingEachKindRemovesItsRowsAndFiles()
        {
            var f = Fill(Open());
            var store = Open();
            // File paths are taken from the Filled handles before anything is deleted.
            var slicePath = Path.Combine(ProjectPath(), f.Scan._ScanSlices[0].BlobSliceData.Path);
            var tagPath = Path.Combine(ProjectPath(), f.Tag.Blob.Path);

            store.DeleteResult(_projectId, f.Scan.Id, true);
            store.DeleteTag(_projectId, f.Tag.Id);
            store.DeleteThumbnail(_projectId, f.Thumbnail.Id);
            store.DeleteLink(_projectId, f.Setup.Id, f.Setup2.Id);
            store.DeleteBundle(_projectId, f.Bundle.Id);
            store.DeleteSetupPose(_projectId, f.Setup2.Id);
            store.DeleteTraverse(_projectId, f.Traverse.Id);
            store.DeleteUserIntensityMap(_projectId, f.Scan.Id);
            store.DeletePoint(f.Spare, true);
            store.DeletePoint(f.Setup.StationPoint, true); // a station point stays
            Assert.True(store.Commit());

            // Files are checked through this store, rows through a reopened one.
            Assert.False(File.Exists(slicePath));
            Assert.False(File.Exists(tagPath));
            store = Open();
            Assert.Null(store.LoadResult(_projectId, f.Scan.Id));
            Assert.Empty(store.LoadTags(_projectId));
            Assert.Empty(store.LoadThumbnails(_projectId));
            Assert.Empty(store.LoadLinks(_projectId));
            Assert.Empty(store.LoadBundles(_projectId));
            Assert.Null(store.LoadSetupPose(_projectId, f.Setup2.Id));
            Assert.Null(store.LoadTraverse(_projectId, f.Traverse.Id));
            Assert.Empty(store.LoadUserIntensityMaps(_projectId));
            Assert.Null(store.LoadPoint(_projectId, f.Spare.Id));
            Assert.NotNull(store.LoadPoint(_projectId, f.Setup.StationPoint.Id));

            // Deleting S1 removes its P1_S1 folder and the results still on it: target, image and
            // calculation.
            store.DeleteSetup(_projectId, f.Setup.Id, true);
            Assert.False(Directory.Exists(Path.Combine(ProjectPath(), "P1_S1")));
            Assert.Empty(store.LoadResults(_projectId, f.Setup.Id));
            Assert.Equal(new[] { "S2" }, Open().LoadProject(_projectId).Setups.Select(s => s.Name));

            store.DeleteProject(_projectId, true);
            Assert.False(Directory.Exists(ProjectPath()));
            Assert.Empty(Open().LoadProjectInfos());
        }

        [Fact]
        public void PointsAndBlobDataReadOnAFreshStore()
        {
            var f = Fill(Open());
            var store = Open();

            Assert.Contains(store.LoadPoints(_projectId, 0, 10), p => p.Id == f.Spare.Id);
            // GetBlobData yields an empty array both for an unknown slice id and, below, for a
            // known slice whose file is gone.
            Assert.Equal(0, store.GetBlobData(_projectId, Guid.NewGuid(), 0, 16).Length);
            File.Delete(Path.Combine(ProjectPath(), f.Tag.Blob.Path));
            Assert.Equal(0, store.GetBlobData(_projectId, f.Tag.Blob.BlobSliceId, 0, 16).Length);
            // Asking for 16 bytes of a 3-byte file returns only the 3 that exist.
            Assert.Equal(3, store.GetBlobData(_projectId, f.Thumbnail.BlobData.BlobSliceId, 0, 16).Length);
        }

        [Fact]
        public void RollbackDeletesTheFilesOfAddedBlobs()
        {
            var f = Fill(Open());
            var store = Open();
            // Added after Fill's commit, so this tag and its file are the only pending changes
            // when Rollback runs.
            var tag = new Tag { Id = Guid.NewGuid(), ProjectId = _projectId, Blob = new BlobSliceData { BinaryType = BinaryType.JPG } };
            store.InsertOrUpdate(tag);
            store.InsertTagBlob(tag);
            WriteFile(store, _projectId, tag.Blob);

            Assert.True(store.Rollback());

            // Rollback deletes the file written for the pending blob, and a reopened store still
            // sees only Fill's tag.
            Assert.False(File.Exists(Path.Combine(ProjectPath(), tag.Blob.Path)));
            Assert.Single(Open().LoadTags(_projectId));
        }

        [Fact]
        public void TwoStoresOnOneManagerMergeTheirCommits()
        {
            Fill(Open());
            // Both stores share this manager. Only first sets the data path, yet second still
            // reaches the project through the manager.
            var manager = new FileSystemManager();
            var first = new ScanStoreImpl(manager);
            first.InitDataPath(StorageLocation.Internal, Path.Combine(_folder, "int"));
            first.LoadProjectInfos();
            var second = new ScanStoreImpl(manager);

            // The second store's pending setup meets a newer file at its commit.
            second.InsertOrUpdate(new Setup { Id = Guid.NewGuid(), ProjectId = _projectId, Name = "B", StationPoint = new Point { Id = Guid.NewGuid(), Name = "PB" } });
            // first inserts and commits after second's insert, so second's commit is the one that
            // meets the newer file.
            first.InsertOrUpdate(new Setup { Id = Guid.NewGuid(), ProjectId = _projectId, Name = "A", StationPoint = new Point { Id = Guid.NewGuid(), Name = "PA" } });
            Assert.True(first.Commit());
            Assert.True(second.Commit());

            // A fresh store must list both setups, so second merged its change instead of
            // overwriting A.
            var names = Open().LoadProject(_projectId).Setups.Select(s => s.Name).ToList();
            Assert.Contains("A", names);
            Assert.Contains("B", names);
        }

        [Fact]
        public void RenamingAProjectMovesItsFolderAndKeepsABackup()
        {
            Fill(Open());
            var store = Open();
            var project = store.LoadProject(_projectId);
            project.Name = "Renamed";

            // InsertOrUpdate with a changed name acts on disk without a Commit call.
            store.InsertOrUpdate(project);

            // The old folder is gone, and the moved folder holds the previous project file as
            // Project.prj.old.
            Assert.False(Directory.Exists(ProjectPath()));
            Assert.True(File.Exists(Path.Combine(ProjectPath("Renamed"), "Project.prj.old")));
            Assert.Equal("Renamed", Open().LoadProjectInfos().Single().Name);
        }

        [Fact]
        public void ACorruptProjectFileFallsBackToTheBackup()
        {
            Fill(Open());
            var store = Open();
            var project = store.LoadProject(_projectId);
            // The update writes a new Project.prj and keeps the earlier content, with description
            // d, as the .old backup.
            project.Description = "second";
            store.InsertOrUpdate(project);
            var file = Path.Combine(ProjectPath(), "Project.prj");
            var bytes = File.ReadAllBytes(file);
            // Half the bytes make the file unreadable, so a new store falls back to the backup and
            // sees d instead of second.
            Array.Resize(ref bytes, bytes.Length / 2);
            File.WriteAllBytes(file, bytes);

            Assert.Equal("d", Open().LoadProject(_projectId).Description);
        }

        [Fact]
        public void ACorruptProjectFileWithoutBackupLoadsAsNoProject()
        {
            Fill(Open());
            var file = Path.Combine(ProjectPath(), "Project.prj");
            // With the backup deleted, the damaged file makes LoadProject return null instead of
            // throwing.
            File.Delete(file + ".old");
            var bytes = File.ReadAllBytes(file);
            Array.Resize(ref bytes, bytes.Length / 2);
            File.WriteAllBytes(file, bytes);

            Assert.Null(Open().LoadProject(_projectId));
        }

        // A copy of a project (same id) whose file is damaged cannot be attached; the projects
        // after it in the folder are still listed.
        [Fact]
        public void AProjectThatCannotBeAttachedDoesNotHideTheOthers()
        {
            var root = Path.Combine(_folder, "int");
            foreach (var folder in new[] { "A", "B", "C" })
            {
                Directory.CreateDirectory(Path.Combine(root, folder));
            }
            // In the order the manager meets them: the project, its damaged copy, another project.
            var names = P20ProjectFormat.ProjectNames(root).ToList();
            var other = Guid.NewGuid();
            for (var i = 0; i < 3; i++)
            {
                // Each project file is built directly from a DataSetScanning holding a single
                // project row.
                var ds = new DataSetScanning();
                ds.LoadEnumValues();
                // Folders 0 and 1 get the same id, _projectId, and folder 2 a new one; every row
                // takes its folder's name.
                ds.Project.AddProjectRow(i < 2 ? _projectId : other, names[i], "me", "d", DateTime.UtcNow, 0, 3u, "S{0}", Guid.Empty);
                using (var stream = new MemoryStream())
                {
                    DataSetScanningSerializerFactory.Save(stream, ds);
                    var bytes = stream.ToArray();
                    if (i == 1)
                    {
                        // XOR with 0xFF flips every bit of the last byte, damaging only the copy
                        // in folder 1.
                        bytes[bytes.Length - 1] ^= 0xFF;
                    }
                    File.WriteAllBytes(Path.Combine(root, names[i], "Project.prj"), bytes);
                }
            }

            // The failed duplicate must not stop the listing: both ids still appear.
            var ids = Open().LoadProjectInfos().Select(p => p.Id).ToList();

            Assert.Contains(_projectId, ids);
            Assert.Contains(other, ids);
        }

        [Fact]
        public void AttachAndDetachAStorageLocation()
        {
            var source = Open();
            Fill(source);
            // The filled project moves into ext before the new store starts, so it is expected
            // only at External.
            Directory.CreateDirectory(Path.Combine(_folder, "ext"));
            Directory.Move(ProjectPath(), Path.Combine(_folder, "ext", "Proj"));
            var manager = new FileSystemManager();
            var store = new ScanStoreImpl(manager);
            var changes = new List<DiskInfoChangedEventArgs>();
            var detached = new List<StorageLocation>();
            // Handlers are attached before InitDataPath, so the first disk info events are caught.
            store.DiskInfoChanged += (s, e) => changes.Add(e);
            manager.LocationDetached += (s, e) => detached.Add(e.Location);
            store.InitDataPath(StorageLocation.Internal, Path.Combine(_folder, "int"));
            store.InitDataPath(StorageLocation.External, Path.Combine(_folder, "ext"));

            Assert.Equal(StorageLocation.External, store.LoadProjectInfos().Single().Location);
            Assert.Contains(StorageLocation.External, store.GetAttachedLocations());
            var disk = store.GetDiskInfo(StorageLocation.External);
            // Disk info for a real temp folder must report available with a nonzero total.
            Assert.True(disk.Available && disk.TotalBytes > 0);
            Assert.Contains(changes, c => c.Location == StorageLocation.External && c.DiskInfo.Available);

            // Detaching reports success and raises LocationDetached exactly once, for External.
            Assert.True(store.DetachLocation(StorageLocation.External));
            Assert.Equal(StorageLocation.External, Assert.Single(detached));
            // The drive is still there, so the next look attaches it again.
            Assert.Single(store.LoadProjectInfos());
        }

        // The external folder is set up after the poll timer has looked at both locations.
        [Fact]
        public void AnExternalLocationSetUpAfterThePollIsAttached()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "int"));
            Directory.CreateDirectory(Path.Combine(_folder, "ext"));
            var manager = new FileSystemManager();
            // Set when the manager reports disk info for External, which it does before any
            // External path is set.
            var polled = new System.Threading.ManualResetEventSlim();
            manager.DiskInfoChanged += (s, e) => { if (e.Location == StorageLocation.External) polled.Set(); };
            manager.InitDataPath(StorageLocation.Internal, Path.Combine(_folder, "int"));
            // Waits at most 10 s; a timeout fails the test rather than hanging it.
            Assert.True(polled.Wait(TimeSpan.FromSeconds(10)));

            // Setting the path after that poll must still attach the location.
            manager.InitDataPath(StorageLocation.External, Path.Combine(_folder, "ext"));

            Assert.Contains(StorageLocation.External, manager.GetAttachedLocations());
        }

        [Fact]
        public void HasSufficientDiskSpaceSumsTheBatch()
        {
            Fill(Open());
            var store = Open();
            // Small batch: 100×100 range points, a target scan and a 10×10 picture over a 1×1
            // window.
            var small = new Activity[] { new RangeScan { NumAz = 100, NumEl = 100 }, new TargetScan(), new ImageScan { Window = new SensorWindow(new SensorDirection(0, 0), 1, 1), PictureWidth = 10, PictureHeight = 10 } };
            // Huge batch: 10^6 × 10^6 = 10^12 range points, far beyond what a temp disk holds.
            var huge = new Activity[] { new RangeScan { NumAz = 1000000, NumEl = 1000000 }, new TargetScan() };

            Assert.True(store.HasSufficientDiskSpace(_projectId, small));
            Assert.False(store.HasSufficientDiskSpace(_projectId, huge));
            // An unknown project id throws InvalidDataException instead of returning false.
            Assert.Throws<InvalidDataException>(() => store.HasSufficientDiskSpace(Guid.NewGuid(), small));
        }
    }
}
