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
        /// Reloads the stations and recalculates the unadjusted traverse. When any coordinate
        /// changed, the stations are written back and true is returned.
        /// </summary>
        public bool RecalculateTraverseResults()
        {
            InitializeTraverseStations();
            bool changed = Calculate();
            if (changed)
            {
                StoreTraverseStations();
            }
            return changed;
        }

        /// <summary>
        /// Distributes the misclosure over the stations before the closing one in proportion to the
        /// traverse distance up to each (compass rule). Without a closing known point the values stay
        /// unadjusted.
        /// </summary>
        public virtual void Adjust()
        {
            InitializeTraverseStations();
            Calculate();
            if (_misclosure == null)
            {
                return;
            }

            double total = _legs.Take(_closingIndex).Sum();
            double run = 0;
            for (int i = 1; i < _closingIndex && total > 0; i++)
            {
                run += _legs[i - 1];
                double factor = run / total;
                var station = Stations[i];
                var point = station.StationPoint;
                var corrected = new[]
                {
                    point.Easting - _misclosure[0] * factor,
                    point.Northing - _misclosure[1] * factor,
                    point.Height - _misclosure[2] * factor
                };
                Set(point, corrected);
                Set(Stations[i - 1].Foresight, corrected);
                foreach (var sideshot in station.Sideshots)
                {
                    Set(sideshot, new[]
                    {
                        sideshot.Easting - _misclosure[0] * factor,
                        sideshot.Northing - _misclosure[1] * factor,
                        sideshot.Height - _misclosure[2] * factor
                    });
                }
            }
        }

        /// <summary>
        /// Restores the unadjusted values by recalculating the traverse from its observations.
        /// </summary>
        public virtual void Unadjust()
        {
            InitializeTraverseStations();
            Calculate();
        }

        private bool Calculate()
        {
            bool changed = false;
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
                        changed |= Set(station.Foresight, known);
                    }
                    else
                    {
                        if (next != null)
                        {
                            changed |= Set(next.StationPoint, sighted);
                        }
                        changed |= Set(station.Foresight, sighted);
                    }
                }
                _legs.Add(leg);

                foreach (var scan in station.SideshotScans)
                {
                    var point = station.Sideshots.FirstOrDefault(p => p.Name == scan.Name);
                    if (point != null)
                    {
                        changed |= Set(point, Sight(station, orientation, scan));
                    }
                }
            }
            return changed;
        }

        /// <summary>
        /// Orientation (azimuth of the levelled frame's y axis) from the backsights: the first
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
                var v = Level(station.Setup, scan.MeasuredCenter);
                double orientation = Math.Atan2(target.Easting - here.Easting, target.Northing - here.Northing)
                                   - Math.Atan2(v[0], v[1]);
                sin += Math.Sin(orientation);
                cos += Math.Cos(orientation);
            }
            if (sin == 0 && cos == 0)
            {
                throw new InvalidOperationException(string.Format("Traverse station {0} has no backsight to orient on", here.Name));
            }
            return Math.Atan2(sin, cos);
        }

        /// <summary>
        /// Ground point of a target: the station point, raised by the instrument height, plus the
        /// oriented levelled vector to the target centre, lowered by the target height.
        /// </summary>
        private static double[] Sight(ITraverseStation station, double orientation, TargetScanResult scan)
        {
            var v = Level(station.Setup, scan.MeasuredCenter);
            double azimuth = orientation + Math.Atan2(v[0], v[1]);
            double distance = Math.Sqrt(v[0] * v[0] + v[1] * v[1]);
            var p = station.StationPoint;
            return new[]
            {
                p.Easting + distance * Math.Sin(azimuth),
                p.Northing + distance * Math.Cos(azimuth),
                p.Height + station.Setup.HeightOverPoint + v[2] - scan.Target.TotalHeight
            };
        }

        /// <summary>
        /// Scanner-frame vector into the levelled frame: rotation by Omega about x, then by Phi about y.
        /// </summary>
        private static double[] Level(Setup setup, SensorVector vector)
        {
            double co = Math.Cos(setup.Omega), so = Math.Sin(setup.Omega);
            double cp = Math.Cos(setup.Phi), sp = Math.Sin(setup.Phi);
            double x = vector.X;
            double y = co * vector.Y - so * vector.Z;
            double z = so * vector.Y + co * vector.Z;
            return new[] { cp * x + sp * z, y, -sp * x + cp * z };
        }

        private static double HorizontalDistance(Point from, double[] to)
        {
            double de = to[0] - from.Easting, dn = to[1] - from.Northing;
            return Math.Sqrt(de * de + dn * dn);
        }

        private static double[] Coordinates(Point point)
        {
            return new[] { point.Easting, point.Northing, point.Height };
        }

        // Sets the coordinates of a point and tells whether they moved.
        private static bool Set(Point point, double[] coordinates)
        {
            if (point == null)
            {
                return false;
            }
            bool changed = Math.Abs(point.Easting - coordinates[0]) > Tolerance
                        || Math.Abs(point.Northing - coordinates[1]) > Tolerance
                        || Math.Abs(point.Height - coordinates[2]) > Tolerance;
            point.Easting = coordinates[0];
            point.Northing = coordinates[1];
            point.Height = coordinates[2];
            return changed;
        }
    }
}
