/*
 * Builds small traverses in a temporary project store from known true coordinates and generates
 * each target scan as the sensor vector the instrument would have measured. It then runs the
 * traverse calculator and store operations and checks the stored coordinates. Unknown points are
 * stored without coordinates, while _points keeps their true values so Scan can build vectors and
 * AssertAt has the expected answers. AddPoint, AddStation and AddTraverse must run in that order:
 * stations read their points back from the store, and the traverse takes the setups collected so
 * far.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alrinor.Scanning.Data;
using Xunit;

namespace Alrinor.Scanning.Tests
{
    // Traverses built from known coordinates: the target scans are what the scanner would have
    // measured, so the calculation must give the coordinates back.
    public class TraverseTests : IDisposable
    {
        private const double Tol = 1e-6;
        /// <summary>
        /// A new folder name for each test instance, so separate tests do not share a store.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "trav_" + Guid.NewGuid().ToString("N"));
        private readonly ScanStoreImpl _store;
        private readonly Guid _projectId = Guid.NewGuid();
        /// <summary>
        /// True coordinates by point name, kept even when the stored copy has none; a repeated name
        /// replaces the earlier entry.
        /// </summary>
        private readonly Dictionary<string, Point> _points = new Dictionary<string, Point>();
        private readonly List<Setup> _setups = new List<Setup>();
        /// <summary>
        /// Filled in station order by AddStation; AddTraverse hands this same list to the traverse.
        /// </summary>
        private readonly List<TraverseSetup> _traverseSetups = new List<TraverseSetup>();

        public TraverseTests()
        {
            Directory.CreateDirectory(_folder);
            _store = new ScanStoreImpl(new FileSystemManager());
            _store.InitDataPath(StorageLocation.Internal, _folder);
            _store.LoadProjectInfos();
            // The project must exist before any point, setup or result refers to _projectId.
            _store.InsertOrUpdate(new Project { Id = _projectId, Name = "Trav", Location = StorageLocation.Internal });
            _store.Commit();
        }

        public void Dispose()
        {
            _store.Dispose();
            // A folder that cannot be deleted is left behind rather than failing the test.
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }

        private Point AddPoint(string name, double e, double n, double h, bool known)
        {
            var point = new Point { Id = Guid.NewGuid(), ProjectId = _projectId, Name = name };
            // Unknown points keep their default coordinates in the store, so the calculator has to
            // produce them.
            if (known)
            {
                point.Easting = e;
                point.Northing = n;
                point.Height = h;
            }
            _store.InsertOrUpdate(point);
            // A separate copy with the true coordinates, so later changes to the stored point
            // leave the expected values alone.
            _points[name] = new Point { Id = point.Id, ProjectId = _projectId, Name = name, Easting = e, Northing = n, Height = h };
            return point;
        }

        // A target scan from a setup (true position `at`, instrument height hi, orientation o) to a
        // point with true coordinates, with target height ht and an optional measuring error.
        private TargetScanResult Scan(Setup setup, Point at, string target, double ht, double errE = 0, double errN = 0, double errH = 0)
        {
            var t = _points[target];
            // Horizontal offsets from the true station to the true target, with any measuring
            // error added to the target; A to B gives de 0 and dn 100.
            double de = t.Easting + errE - at.Easting, dn = t.Northing + errN - at.Northing;
            // Height difference from the instrument axis to the prism; for A to B with ht 0.2 and
            // hi 1.5 it is 101 + 0.2 - 100 - 1.5 = -0.3.
            double dh = t.Height + errH + ht - at.Height - setup.HeightOverPoint;
            double c = Math.Cos(setup.Orientation), s = Math.Sin(setup.Orientation);
            // Rotates the world offset by the setup orientation into the instrument frame; with
            // orientation 0 the vector is just (de, dn, dh), so the calculator must undo this
            // rotation.
            var v = new SensorVector(de * c - dn * s, de * s + dn * c, dh);
            var scan = new TargetScanResult
            {
                Id = Guid.NewGuid(), ProjectId = _projectId, SetupId = setup.Id, Name = target,
                Target = new Target { Id = target, Height = ht, TotalHeight = ht },
                TargetScanResultState = TargetScanResultState.Complete, Face = Face.Face1,
                MeasuredCenterFaceI = v,
            };
            _store.InsertOrUpdate(scan);
            return scan;
        }

        // A setup on `station` oriented on `backsight`, sighting `foresight` (if any).
        private void AddStation(string station, double hi, double orientation, string backsight, string foresight, bool canClose = false, double errE = 0, double errN = 0, double errH = 0)
        {
            var at = _points[station];
            var setup = new Setup
            {
                Id = Guid.NewGuid(), ProjectId = _projectId, Name = "S" + _setups.Count, TimeStamp = DateTime.Now,
                StationPoint = _store.LoadPoint(_projectId, at.Id), HeightOverPoint = hi, Orientation = orientation, Method = SetupMethod.KnownBacksight,
            };
            _store.InsertOrUpdate(setup);
            // The backsight uses target height 0.2 and the foresight 0.3, so a calculation that
            // swapped them would get the heights wrong.
            var bs = Scan(setup, at, backsight, 0.2);
            _store.InsertOrUpdate(new CalculateSetupResult
            {
                Id = Guid.NewGuid(), ProjectId = _projectId, SetupId = setup.Id, Name = "Calc", Setup = setup,
                Backsights = new[] { new Backsight { Target = bs.Target, Scan = bs, UsedForCalculation = true } },
            });
            // Only the foresight carries the error, which is how the closing test builds its
            // misclosure.
            var fs = foresight == null ? null : Scan(setup, at, foresight, 0.3, errE, errN, errH);
            _setups.Add(setup);
            // A setup without a foresight, such as the last one on a closing traverse, gets
            // Guid.Empty.
            _traverseSetups.Add(new TraverseSetup { SetupId = setup.Id, ForesightResultId = fs == null ? Guid.Empty : fs.Id, CanClose = canClose });
        }

        private Traverse AddTraverse()
        {
            var traverse = new Traverse
            {
                Id = Guid.NewGuid(), ProjectId = _projectId, Name = "T1", Date = DateTime.Now, State = TraverseState.Closed,
                LastStationIdx = _traverseSetups.Count - 1, TraverseSetups = _traverseSetups,
            };
            _store.InsertOrUpdate(traverse);
            _store.SubmitChanges();
            return traverse;
        }

        // A --> P1 --> P2, foresight from P2 to P3, sideshot S from P1; backsight B from A.
        private Traverse OpenTraverse()
        {
            AddPoint("B", 1000, 2100, 101, true);
            AddPoint("A", 1000, 2000, 100, true);
            AddPoint("P1", 1050, 2030, 102.5, false);
            AddPoint("P2", 1120, 2010, 101.0, false);
            AddPoint("P3", 1150, 2060, 99.0, false);
            AddPoint("S", 1070, 2060, 100.7, false);
            AddStation("A", 1.5, 0.3, "B", "P1");
            AddStation("P1", 1.6, 2.0, "A", "P2");
            // The sideshot to S is stored on setup 1 but not listed in the traverse, so S is
            // solved only as a side point from P1.
            Scan(_setups[1], _points["P1"], "S", 0.1);
            AddStation("P2", 1.4, -1.0, "P1", "P3");
            return AddTraverse();
        }

        private void AssertAt(string name, double e, double n, double h)
        {
            var point = _store.LoadPoint(_projectId, _points[name].Id);
            // Compares to six decimal places against the value read back from the store, so only
            // persisted results pass.
            Assert.Equal(e, point.Easting, 6);
            Assert.Equal(n, point.Northing, 6);
            Assert.Equal(h, point.Height, 6);
        }

        [Fact]
        public void ThreeStationTraverseGivesTheKnownCoordinatesBack()
        {
            var traverse = OpenTraverse();

            Assert.True(new BackendTraverseCalculator(_store, traverse).RecalculateTraverseResults());
            _store.SubmitChanges();
            // After SubmitChanges, a second run over the same data is expected to return false,
            // while the first returned true.
            Assert.False(new BackendTraverseCalculator(_store, traverse).RecalculateTraverseResults());

            AssertAt("P1", 1050, 2030, 102.5);
            AssertAt("P2", 1120, 2010, 101.0);
            AssertAt("P3", 1150, 2060, 99.0);
            AssertAt("S", 1070, 2060, 100.7);
            IScanStore scanStore = new ScanStoreService(_store);
            var stations = scanStore.GetTraverseStations(traverse).ToList();
            Assert.Equal(new[] { "A", "P1", "P2" }, stations.Select(s => s.StationPoint.Name));
            Assert.Equal(2030, stations[1].StationPoint.Northing, 6);
            Assert.Equal("P3", stations[2].Foresight.Name);
        }

        [Fact]
        public void RaisingAnInstrumentHeightRaisesTheStationsAfterIt()
        {
            var traverse = OpenTraverse();
            new BackendTraverseCalculator(_store, traverse).RecalculateTraverseResults();
            _store.SubmitChanges();

            // Setup 1 stands on P1, so P1 stays put while heights measured from it rise by 0.25:
            // P2 becomes 101.25, and P3, sighted from P2, takes the same shift.
            Assert.True(_store.ChangeTraverseInstrumentHeight(_projectId, _setups[1].Id, 1.6 + 0.25));

            AssertAt("P1", 1050, 2030, 102.5);
            AssertAt("P2", 1120, 2010, 101.25);
            AssertAt("P3", 1150, 2060, 99.25);
        }

        [Fact]
        public void ClosingTraverseIsAdjustedOntoTheKnownPointAndUnadjustedBack()
        {
            // A --> P1 --> C (known); the sight P1 -> C carries C by (0.03, -0.04, 0.02).
            AddPoint("B", 1000, 2100, 101, true);
            AddPoint("A", 1000, 2000, 100, true);
            AddPoint("P1", 1030, 2040, 102, false);
            AddPoint("C", 1090, 2120, 103, true);
            AddStation("A", 1.5, 0.3, "B", "P1");
            AddStation("P1", 1.6, 2.0, "A", "C", true, 0.03, -0.04, 0.02);
            AddStation("C", 1.4, -1.0, "P1", null);
            var traverse = AddTraverse();

            new BackendTraverseCalculator(_store, traverse).Adjust();
            _store.SubmitChanges();

            // Legs 50 m and 100 m (to the carried C, 99.99... m): P1 gets a third of the misclosure.
            double legToC = Math.Sqrt(60.03 * 60.03 + 79.96 * 79.96);
            // The misclosure is the error put on the P1 to C sight, (0.03, -0.04, 0.02), and it is
            // spread by distance: P1, 50 m along a total of about 149.99 m, takes f ≈ 0.3334 of it
            // with the sign reversed.
            double f = 50 / (50 + legToC);
            AssertAt("P1", 1030 - 0.03 * f, 2040 + 0.04 * f, 102 - 0.02 * f);
            // The known closing point keeps its coordinates after adjustment.
            AssertAt("C", 1090, 2120, 103);
            Assert.Equal(TraverseState.Adjusted, _store.LoadTraverse(_projectId, traverse.Id).State);

            new BackendTraverseCalculator(_store, traverse).Unadjust();
            _store.SubmitChanges();

            // Unadjust brings P1 back to its unadjusted values and the traverse back to the Closed
            // state.
            AssertAt("P1", 1030, 2040, 102);
            AssertAt("C", 1090, 2120, 103);
            Assert.Equal(TraverseState.Closed, _store.LoadTraverse(_projectId, traverse.Id).State);
        }

        [Fact]
        public void ChangePointNameRenamesThePointAndItsTargetScans()
        {
            OpenTraverse();

            Assert.True(_store.ChangePointName(_projectId, _points["P1"].Id, "Q1"));

            Assert.Equal("Q1", _store.LoadPoint(_projectId, _points["P1"].Id).Name);
            var scans = _setups.SelectMany(s => _store.LoadResults(_projectId, s.Id)).OfType<TargetScanResult>().ToList();
            // Two scans target P1, the foresight from A and the backsight from P2, and both their
            // result name and their target id must change.
            Assert.Equal(2, scans.Count(s => s.Name == "Q1" && s.Target.Id == "Q1"));
            Assert.DoesNotContain(scans, s => s.Name == "P1" || s.Target.Id == "P1");
        }
    }
}
