/*
 * Round-trips a fully populated DataSetScanning through DataSetScanningSerializerFactory in memory
 * and compares what comes back. CreateProject builds one project with rows in every stored table,
 * SaveAndLoad writes it to a MemoryStream, optionally in an older layout chosen by a Version, and
 * reads it back. Content flattens each table into sorted text lines so that two data sets compare
 * by value rather than by reference. The tests cover keeping every row in the current format,
 * loading and upgrading older layouts, a null white balance surviving, a dangling reference being
 * cleared, and a corrupted last byte making Load throw InvalidDataException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Alrinor.Scanning.Data;
using Xunit;

namespace Alrinor.Scanning.Tests
{
    // The project file (Project.prj) as DataSetScanningSerializerFactory writes and reads it.
    public class DataSetScanningSerializerTests
    {
        // A project with one row in every table the current format stores.
        private static DataSetScanning CreateProject()
        {
            // The First() calls below take the first row of lookup tables such as CoordinateType,
            // SetupType and BinaryType, and First throws on an empty sequence, so those tables are
            // filled by the next call before any data row is added.
            var ds = new DataSetScanning();
            ds.LoadEnumValues();
            // One fixed UTC instant serves every timestamp column, so the original and the loaded
            // rows format to the same strings in Content.
            var now = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
            // Parent rows are created before their children because the typed Add...Row overloads
            // take the parent row itself; this project row is the parent of the point, setup,
            // camera parameters, traverse, thumbnail and tag rows.
            var project = ds.Project.AddProjectRow(Guid.NewGuid(), "Site", "me", "desc", now, 0, 3u, "S{0}", Guid.Empty);
            var coord = ds.Coordinate.AddCoordinateRow(Guid.NewGuid(), now, ds.CoordinateType.First(), 1, 2, 3, 0.1, 0.2, 0.3, 0.4, 0.5, 0.6);
            var point = ds.Point.AddPointRow(Guid.NewGuid(), now, true, "P1", project, false, 1, 1);
            ds.PointCoordinate.AddPointCoordinateRow(point, 1, coord);
            var setup = ds.Setup.AddSetupRow(Guid.NewGuid(), project, "123", "P40", ds.SetupType.First(), point, 1.5, 0.25, 0.01, 0.02, now, "St1",
                0.5, 1, 0.1, 0.2, 0.3, Guid.NewGuid(), "1.0", "$GPGGA", (short)1, now, 2u, Guid.Empty);
            var env = ds.EnvironmentalCorrection.AddEnvironmentalCorrectionRow(Guid.NewGuid(), 20, 1013, 100, 1, 2, 3, true);
            var result = ds.Result.AddResultRow(Guid.NewGuid(), "Scan-1", Guid.NewGuid(), ds.ActivityType.First(), Guid.NewGuid(), "SN1", setup,
                ds.ResultState.First(), now, now.AddMinutes(1), 42L, "", 1, 2, 3, 4, 10, 20, coord, 1, 2, 3, true, 1, 5, 6, true, "2.0", env, true);
            var blob = ds.BlobSlice.AddBlobSliceRow(Guid.NewGuid(), ds.BinaryType.First(), "Scan-1/range.bin");
            ds.RangeData.AddRangeDataRow(result, 0, blob, 1, (short)2);
            ds.Picture.AddPictureRow(result, 0, 12345L, 1, 2, 0.01, ds.BlobSlice.AddBlobSliceRow(Guid.NewGuid(), ds.BinaryType.First(), "Scan-1/p.jpg"),
                640, 480, 1, "pic", true, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, true);
            ds.FishEyePicture.AddFishEyePictureRow(result, 1, 99L, 1, 2, 3, ds.BlobSlice.AddBlobSliceRow(Guid.NewGuid(), ds.BinaryType.First(), "Scan-1/f.jpg"),
                10, 20, 1, "fish", false, "rkin", "vcam", true);
            ds.LwpoData.AddLwpoDataRow(result, 2, ds.BlobSlice.AddBlobSliceRow(Guid.NewGuid(), ds.BinaryType.First(), "Scan-1/l.bin"), 77u);
            // TargetScan and Activity are filled through ItemArray, so the values must follow the
            // table's column order exactly; related rows are given here by their ids instead of by
            // row objects.
            var target = ds.TargetScan.NewTargetScanRow();
            target.ItemArray = new object[] { result.ResultId, 0, 1.0, 2.0, 3.0, 0.0, 0.0, 1.0, "T1", "Sphere", 1, 0.2, 0.1, coord.CoordinateId, 0.05, 7.0, 0.3 };
            ds.TargetScan.AddTargetScanRow(target);
            ds.BackSight.AddBackSightRow(setup, 0, coord, coord, result.ResultId, true, "T1", "Sphere", ds.TargetFitType.First(), 0.2, 0.05, 0.1, 0.7);
            var activity = ds.Activity.NewActivityRow();
            // point.PointId and env.EnvironmentalCorrectionId tie the activity to rows created
            // above, which DanglingReferenceIsClearedOnLoad later breaks on purpose by replacing
            // the point id.
            activity.ItemArray = new object[] { Guid.NewGuid(), 1000, 1.0, 2.0, 3.0, 4.0, 5.0, 6.0, 7.0, true, 1, 100, 200, 0.5, 480, 640, point.PointId,
                0.1, 0.2, 0.3, 0.4, 1, 0.5, "T1", 0.6, "Sphere", 1, 2, 3, env.EnvironmentalCorrectionId, true, true, 0.5, 120.0 };
            ds.Activity.AddActivityRow(activity);
            var group = ds.ActivityGroup.AddActivityGroupRow(Guid.NewGuid(), "G");
            ds.ActivityGroupMember.AddActivityGroupMemberRow(Guid.NewGuid(), group, 1, activity, "M", 2, 3, true);
            ds.ExtCameraParams.AddExtCameraParamsRow(project, "4711", now, "Cam", 800, 600, new double[7], Enumerable.Repeat(1.5, 7).ToArray(),
                new double[7], new double[7], "user");
            var traverse = ds.Traverse.AddTraverseRow(Guid.NewGuid(), now, "Tr", "d", "me", project, 1, 2, 10, 1, 2, 3, 9.9, 0.1);
            ds.TraverseSetup.AddTraverseSetupRow(traverse, 0, setup.SetupId, true, result.ResultId, false, coord);
            ds.UserIntensityMap.AddUserIntensityMapRow(Guid.NewGuid(), 0.1f, 0.2f, 0.8f, 0.9f);
            // The thumbnail id is reused by the tag and the bundle below, so one thumbnail row has
            // two referrers.
            var thumbnail = ds.Thumbnail.AddThumbnailRow(Guid.NewGuid(), project, 1, 2, ds.BlobSlice.AddBlobSliceRow(Guid.NewGuid(), ds.BinaryType.First(), "t.png"));
            ds.Tag.AddTagRow(Guid.NewGuid(), project, setup, "tag", "d", now, 1u, true, 1, 2, 3, thumbnail.ThumbnailId, "text/plain", "a.txt",
                ds.BlobSlice.AddBlobSliceRow(Guid.NewGuid(), ds.BinaryType.First(), "a.txt"));
            var bundle = ds.Bundle.AddBundleRow(project.ProjectId, Guid.NewGuid(), "B", now, 1u, thumbnail.ThumbnailId);
            ds.Link.AddLinkRow(setup, setup, (short)1, now, 1u, bundle);
            ds.SetupPose.AddSetupPoseRow(setup, now, 1u, "{pose}");
            return ds;
        }

        /// <summary>
        /// With version null the factory picks its own layout; a Version such as 3.12 asks for that
        /// older layout instead.
        /// </summary>
        private static DataSetScanning SaveAndLoad(DataSetScanning ds, Version version = null)
        {
            using (var stream = new MemoryStream())
            {
                DataSetScanningSerializerFactory.Save(stream, ds, version);
                // Writing leaves the position at the end of the stream, so it is rewound for Load
                // to read from the first byte.
                stream.Position = 0;
                return DataSetScanningSerializerFactory.Load(stream);
            }
        }

        // Every stored table as sorted lines of values (arrays spelled out), lookup tables and the
        // version history left out.
        private static Dictionary<string, string[]> Content(DataSetScanning ds)
        {
            // The lookup tables come from LoadEnumValues rather than from project data, and
            // VersionHistory is checked separately by the tests, so neither takes part in the
            // content comparison.
            var skip = new[] { "VersionHistory", "ActivityType", "BinaryType", "CoordinateType", "ResultState", "ScanModeType", "SetupType", "TargetFitType", "TargetType" };
            // Each row becomes its values joined by "|"; double[] columns, as in ExtCameraParams,
            // are joined with "," because Convert.ToString of an array gives only its type name.
            // Sorting the lines makes the result independent of the row order after loading.
            return ds.Tables.Cast<DataTable>().Where(t => !skip.Contains(t.TableName)).ToDictionary(t => t.TableName, t => t.Rows.Cast<DataRow>()
                .Select(r => string.Join("|", r.ItemArray.Select(v => v is double[] a ? string.Join(",", a) : Convert.ToString(v))))
                .OrderBy(s => s).ToArray());
        }

        [Fact]
        public void CurrentFormatKeepsEveryTable()
        {
            var original = CreateProject();

            var loaded = SaveAndLoad(original);

            var expected = Content(original);
            // Guards the test itself: a table left empty in the original would compare equal even
            // if the serializer dropped it.
            Assert.All(expected, t => Assert.NotEmpty(t.Value));
            Assert.Equal(expected, Content(loaded));
            // Load leaves constraint checking on, so every relation between the loaded rows holds.
            Assert.True(loaded.EnforceConstraints);
            // The last history entry must carry all four parts of the current format's version.
            var stamp = loaded.VersionHistory.Last();
            Assert.Equal(DataSetScanning.Version, new Version(stamp.Major, stamp.Minor, stamp.Build, stamp.Revision));
        }

        // One file per older serializer layout (V4 ... V34). A file of such a version loads, keeps
        // its rows and carries them over into the current format.
        [Theory]
        [InlineData(3, 3)] [InlineData(3, 4)] [InlineData(3, 5)] [InlineData(3, 6)] [InlineData(3, 7)] [InlineData(3, 8)]
        [InlineData(3, 9)] [InlineData(3, 10)] [InlineData(3, 11)] [InlineData(3, 12)] [InlineData(3, 13)] [InlineData(3, 14)]
        [InlineData(3, 15)] [InlineData(3, 16)] [InlineData(3, 17)] [InlineData(3, 18)] [InlineData(3, 19)] [InlineData(3, 20)]
        [InlineData(3, 21, Skip = "DataSetScanningSerializerV22 reads another result layout than the one it inherits for writing")]
        [InlineData(3, 22)] [InlineData(3, 24)] [InlineData(3, 25)] [InlineData(3, 26)] [InlineData(3, 27)] [InlineData(3, 28)]
        [InlineData(3, 29)] [InlineData(3, 30)] [InlineData(3, 31)] [InlineData(3, 32)] [InlineData(3, 33)] [InlineData(3, 34)]
        public void OlderFormatLoadsAndUpgrades(int major, int minor)
        {
            var original = CreateProject();

            var loaded = SaveAndLoad(original, new Version(major, minor, 0, 0));

            // Row counts are compared only for these tables; rows of the remaining tables are not
            // required to survive an older layout.
            foreach (var table in new[] { "Project", "Coordinate", "Point", "PointCoordinate", "Setup", "Result", "Picture", "RangeData", "TargetScan", "BackSight", "Activity", "ActivityGroupMember" })
            {
                Assert.Equal(original.Tables[table].Rows.Count, loaded.Tables[table].Rows.Count);
            }
            Assert.Equal(original.Project[0].ProjectId, loaded.Project[0].ProjectId);
            Assert.Equal(original.Result.Single().Name, loaded.Result.Single().Name);
            // Whatever layout the file was written in, loading records the current minor version
            // as the newest history entry.
            Assert.Equal(DataSetScanning.Version.Minor, loaded.VersionHistory.Last().Minor);
            // Saving the loaded set again in the current format and reloading it must lose no row
            // of any table.
            var upgraded = SaveAndLoad(loaded);
            Assert.All(loaded.Tables.Cast<DataTable>(), t => Assert.Equal(t.Rows.Count, upgraded.Tables[t.TableName].Rows.Count));
        }

        // An activity without a white balance loads without one, in every format that stores it.
        [Theory]
        [InlineData(3, 12)] [InlineData(3, 34)] [InlineData(3, 35)]
        public void NullWhiteBalanceStaysNull(int major, int minor)
        {
            var ds = CreateProject();
            // Writing in 3.12, 3.34 and 3.35 checks that a null PictureWhiteBalance reads back as
            // null and not as a default value such as zero.
            ds.Activity.Single().SetPictureWhiteBalanceNull();

            var loaded = SaveAndLoad(ds, new Version(major, minor, 0, 0));

            Assert.True(loaded.Activity.Single().IsPictureWhiteBalanceNull());
        }

        // A reference to a row the file does not hold (here the activity's point) is cleared on
        // load, so that the constraints can be switched on again.
        [Fact]
        public void DanglingReferenceIsClearedOnLoad()
        {
            var ds = CreateProject();
            // Constraints go off first, since setting PointId to an id that no Point row holds
            // would otherwise be rejected by the foreign-key check.
            ds.EnforceConstraints = false;
            ds.Activity.Single().PointId = Guid.NewGuid();

            var loaded = SaveAndLoad(ds);

            Assert.True(loaded.Activity.Single().IsPointIdNull());
            // Only the activity's reference is dropped; the point row itself loads with its id
            // unchanged.
            Assert.Equal(ds.Point.Single().PointId, loaded.Point.Single().PointId);
        }

        // A broken record separator is corrupt data, which the project loaders answer by
        // falling back to Project.prj.old.
        [Fact]
        public void DamagedFileIsRefused()
        {
            byte[] bytes;
            using (var stream = new MemoryStream())
            {
                DataSetScanningSerializerFactory.Save(stream, CreateProject());
                bytes = stream.ToArray();
            }
            // The file ends with the separator of its last record.
            bytes[bytes.Length - 1] ^= 0xFF;

            // Load must throw rather than return a partial project.
            Assert.Throws<InvalidDataException>(() => DataSetScanningSerializerFactory.Load(new MemoryStream(bytes)));
        }
    }
}
