using System;
using System.Collections.Generic;
using System.Linq;

namespace Alrinor.Scanning.Data
{
    /// <summary>
    /// Traverse calculation. Each station is oriented on its backsight: the first on its known
    /// backsight points, every later one on the previous station. The foresight of a station fixes
    /// the point of the next one, with instrument and target heights applied; sideshots are computed
    /// from their target scans. A station on a known point (AllowOpen) keeps its coordinates; past
    /// the first station, the carried minus the known coordinates is the misclosure that Adjust
    /// distributes by the compass (Bowditch) rule.
    /// </summary>
    public abstract class TraverseCalculatorBase
    {
        // Coordinate changes below this (m) do not count as a change.
        private const double Tolerance = 1e-6;

        protected SortedList<int, ITraverseStation> _stations = new SortedList<int, ITraverseStation>();

        // Horizontal length of the leg from station i to i + 1.
        private readonly List<double> _legs = new List<double>();
        // Index of the station that closes on a known point, and its misclosure (E, N, H), or -1/null.
        private int _closingIndex;
        private double[] _misclosure;

        public Traverse Traverse { get; protected set; }

        public IList<ITraverseStation> Stations
        {
            get { return _stations.Values; }
        }

        protected abstract void InitializeTraverseStations();

        protected abstract void StoreTraverseStations();

        /// <summary>
        /// Reloads the stations and recalculates the traverse (adjusted again when it was adjusted).
        /// When a coordinate moved, the stations are written back and true is returned.
        /// </summary>
        public bool RecalculateTraverseResults()
        {
            InitializeTraverseStations();
            var before = AllPoints().Select(Coordinates).ToList();
            Calculate();
            if (Traverse.State == TraverseState.Adjusted)
            {
                Distribute();
            }
            var after = AllPoints().Select(Coordinates).ToList();
            bool changed = before.Zip(after, Moved).Any(moved => moved);
            if (changed)
            {
                StoreTraverseStations();
            }
            return changed;
        }

        /// <summary>
        /// Recalculates the traverse and, when it closes on a known point, distributes the
        /// misclosure. Without a closing known point the values stay unadjusted.
        /// </summary>
        public virtual void Adjust()
        {
            InitializeTraverseStations();
            Calculate();
            if (Distribute())
            {
                Traverse.State = TraverseState.Adjusted;
            }
        }

        /// <summary>
        /// Restores the unadjusted values by recalculating the traverse from its observations.
        /// </summary>
        public virtual void Unadjust()
        {
            InitializeTraverseStations();
            Calculate();
            if (Traverse.State == TraverseState.Adjusted)
            {
                Traverse.State = TraverseState.Closed;
            }
        }

        /// <summary>
        /// Compass (Bowditch) rule: every station between the first and the closing one, with its
        /// sideshots, is corrected by the misclosure times its traverse distance over the total.
        /// </summary>
        private bool Distribute()
        {
            double total = _legs.Take(Math.Max(_closingIndex, 0)).Sum();
            if (_misclosure == null || total <= 0)
            {
                return false;
            }

            double run = 0;
            for (int i = 1; i < _closingIndex; i++)
            {
                run += _legs[i - 1];
                double factor = run / total;
                var station = Stations[i];
                var corrected = Shifted(station.StationPoint, factor);
                foreach (var sideshot in station.Sideshots)
                {
                    Set(sideshot, Shifted(sideshot, factor));
                }
                Set(station.StationPoint, corrected);
                Set(Stations[i - 1].Foresight, corrected);
            }
            return true;
        }

        private double[] Shifted(Point point, double factor)
        {
            return new[]
            {
                point.Easting - _misclosure[0] * factor,
                point.Northing - _misclosure[1] * factor,
                point.Height - _misclosure[2] * factor
            };
        }

        // The unadjusted traverse: station points, foresights and sideshots from the observations.
        private void Calculate()
        {
            _legs.Clear();
            _closingIndex = -1;
            _misclosure = null;
            for (int i = 0; i < Stations.Count; i++)
            {
                var station = Stations[i];
                double orientation = Orient(station, i == 0 ? null : Stations[i - 1]);

                double leg = 0;
                if (station.ForesightScan != null)
                {
                    var sighted = Sight(station, orientation, station.ForesightScan);
                    leg = HorizontalDistance(station.StationPoint, sighted);
                    var next = i + 1 < Stations.Count ? Stations[i + 1] : null;
                    if (next != null && next.AllowOpen)
                    {
                        // The next station is on a known point: it keeps its coordinates and the
                        // difference is the misclosure.
                        var known = Coordinates(next.StationPoint);
                        if (_misclosure == null)
                        {
                            _closingIndex = i + 1;
                            _misclosure = new[] { sighted[0] - known[0], sighted[1] - known[1], sighted[2] - known[2] };
                        }
                        Set(station.Foresight, known);
                    }
                    else
                    {
                        if (next != null)
                        {
                            Set(next.StationPoint, sighted);
                        }
                        Set(station.Foresight, sighted);
                    }
                }
                _legs.Add(leg);

                foreach (var scan in station.SideshotScans)
                {
                    var point = station.Sideshots.FirstOrDefault(p => p.Name == scan.Name);
                    if (point != null)
                    {
                        Set(point, Sight(station, orientation, scan));
                    }
                }
            }
        }

        private IEnumerable<Point> AllPoints()
        {
            foreach (var station in Stations)
            {
                yield return station.StationPoint;
                if (station.Foresight != null)
                {
                    yield return station.Foresight;
                }
                foreach (var sideshot in station.Sideshots)
                {
                    yield return sideshot;
                }
            }
        }

        /// <summary>
        /// Orientation (azimuth of the levelled frame's y axis, as Setup.Orientation) from the backsights: the first
        /// station uses its backsights on known points, every later one its backsight on the
        /// previous station. Several backsights give the mean direction.
        /// </summary>
        private static double Orient(ITraverseStation station, ITraverseStation previous)
        {
            double sin = 0, cos = 0;
            var here = station.StationPoint;
            foreach (var backsight in station.BacksightResults)
            {
                string name = backsight.Target.Id;
                var target = previous != null
                    ? (previous.StationPoint.Name == name ? previous.StationPoint : null)
                    : station.Backsights.FirstOrDefault(p => p.Name == name);
                var scan = backsight.Scan;
                if (target == null || scan == null || scan.MeasuredCenter == null)
                {
                    continue;
                }
                var v = station.Setup.Level(scan.MeasuredCenter);
                double orientation = Math.Atan2(target.Easting - here.Easting, target.Northing - here.Northing)
                                   - Math.Atan2(v[0], v[1]);
                sin += Math.Sin(orientation);
                cos += Math.Cos(orientation);
            }
            // Without a usable backsight the setup keeps the orientation it was calculated with.
            return sin == 0 && cos == 0 ? station.Setup.Orientation : Math.Atan2(sin, cos);
        }

        /// <summary>
        /// Ground point of a target: the station point plus the oriented levelled vector from the
        /// station ground to the target ground (instrument and target heights applied).
        /// </summary>
        private static double[] Sight(ITraverseStation station, double orientation, TargetScanResult scan)
        {
            var v = scan.GetVectorToTargetGround(station.Setup, scan.MeasuredCenter, true, true);
            double azimuth = orientation + Math.Atan2(v.X, v.Y);
            double distance = Math.Sqrt(v.X * v.X + v.Y * v.Y);
            var p = station.StationPoint;
            return new[] { p.Easting + distance * Math.Sin(azimuth), p.Northing + distance * Math.Cos(azimuth), p.Height + v.Z };
        }

        private static double HorizontalDistance(Point from, double[] to)
        {
            double de = to[0] - from.Easting, dn = to[1] - from.Northing;
            return Math.Sqrt(de * de + dn * dn);
        }

        private static bool Moved(double[] before, double[] after)
        {
            return before.Zip(after, (a, b) => Math.Abs(a - b) > Tolerance || double.IsNaN(a) != double.IsNaN(b)).Any(moved => moved);
        }

        private static double[] Coordinates(Point point)
        {
            return new[] { point.Easting, point.Northing, point.Height };
        }

        private static void Set(Point point, double[] coordinates)
        {
            if (point != null)
            {
                point.Easting = coordinates[0];
                point.Northing = coordinates[1];
                point.Height = coordinates[2];
            }
        }
    }
}
