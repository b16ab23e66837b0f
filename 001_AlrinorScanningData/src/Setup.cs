using System;
using System.Runtime.Serialization;

namespace Alrinor.Scanning.Data
{
    /// <summary>
    /// One instrument setup (a "ScanWorld" in the data copy tool) over a station point.
    /// Angles are radians. Omega and Phi tilt the scanner against the levelled setup frame
    /// (about the x and y axis); Orientation turns the levelled frame to grid north.
    /// </summary>
    [DataContract]
    public class Setup
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid ProjectId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public Point StationPoint { get; set; }

        [DataMember]
        public DateTime TimeStamp { get; set; }

        [DataMember]
        public string InstrumentType { get; set; }

        [DataMember]
        public string InstrumentSerialNr { get; set; }

        [DataMember]
        public string InstrumentFirmware { get; set; }

        [DataMember]
        public GpsPosition LastGpsPosition { get; set; }

        [DataMember]
        public SetupMethod Method { get; set; }

        /// <summary>
        /// Zero or negative means unset.
        /// </summary>
        [DataMember]
        public double ThresholdPosition { get; set; }

        [DataMember]
        public double ThresholdHeight { get; set; }

        [DataMember]
        public double ThresholdOrientation { get; set; }

        /// <summary>
        /// Instrument height over the station point (m).
        /// </summary>
        [DataMember]
        public double HeightOverPoint { get; set; }

        [DataMember]
        public double Orientation { get; set; }

        [DataMember]
        public double Omega { get; set; }

        [DataMember]
        public double Phi { get; set; }

        [DataMember]
        public double Kappa { get; set; }

        /// <summary>
        /// Rotation scanner to world as w, x, y, z.
        /// </summary>
        [DataMember]
        public double[] Quaternion { get; set; }

        [DataMember]
        public Guid ThumbnailId { get; set; }

        /// <summary>
        /// A setup-frame direction as seen by the scanner.
        /// </summary>
        public SensorDirection Transform(Direction direction)
        {
            var v = FromAngles(direction.Az, direction.El);
            v = RotateY(v, -Phi);
            v = RotateX(v, -Omega);
            return new SensorDirection(Unwrap(Math.Atan2(v[0], v[1]), direction.Az), Elevation(v));
        }

        /// <summary>
        /// Moves a window from the scanner frame into the setup's frame; its size is kept.
        /// </summary>
        public HxWindow Transform(SensorWindow window)
        {
            var v = FromAngles(window.Center.Az, window.Center.El);
            v = RotateX(v, Omega);
            v = RotateY(v, Phi);
            var center = new Direction(Unwrap(Math.Atan2(v[0], v[1]), window.Center.Az), Elevation(v));
            return new HxWindow(center, window.DeltaAz, window.DeltaEl);
        }

        /// <summary>
        /// A scanner-frame point in world coordinates: levelled, turned by Orientation, and
        /// placed at the instrument centre HeightOverPoint above the station point.
        /// </summary>
        public Coordinate ToWorld(SensorVector vector)
        {
            var v = Level(vector);
            var cos = Math.Cos(Orientation);
            var sin = Math.Sin(Orientation);
            var station = StationPoint;
            return new Coordinate
            {
                Easting = station.Easting + v[0] * cos + v[1] * sin,
                Northing = station.Northing - v[0] * sin + v[1] * cos,
                Height = station.Height + HeightOverPoint + v[2],
            };
        }

        /// <summary>
        /// A scanner-frame vector in the levelled setup frame.
        /// </summary>
        public double[] Level(SensorVector vector)
        {
            return RotateY(RotateX(new[] { vector.X, vector.Y, vector.Z }, Omega), Phi);
        }

        private static double[] FromAngles(double az, double el)
        {
            return new[] { Math.Cos(el) * Math.Sin(az), Math.Cos(el) * Math.Cos(az), Math.Sin(el) };
        }

        private static double Elevation(double[] v)
        {
            return Math.Atan2(v[2], Math.Sqrt(v[0] * v[0] + v[1] * v[1]));
        }

        // Keeps the azimuth on the same turn as the input, so windows do not jump by 2π.
        private static double Unwrap(double az, double reference)
        {
            var d = az - reference;
            d -= 2 * Math.PI * Math.Round(d / (2 * Math.PI));
            return reference + d;
        }

        private static double[] RotateX(double[] v, double a)
        {
            var c = Math.Cos(a);
            var s = Math.Sin(a);
            return new[] { v[0], c * v[1] - s * v[2], s * v[1] + c * v[2] };
        }

        private static double[] RotateY(double[] v, double a)
        {
            var c = Math.Cos(a);
            var s = Math.Sin(a);
            return new[] { c * v[0] + s * v[2], v[1], -s * v[0] + c * v[2] };
        }
    }

    /// <summary>
    /// A named survey point. Its position is the current coordinate.
    /// </summary>
    [DataContract]
    public class Point
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid ProjectId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public bool CanDelete { get; set; }

        [DataMember]
        public Coordinate CurrentCoordinate { get; set; }

        public double Easting
        {
            get { return CurrentCoordinate != null ? CurrentCoordinate.Easting : double.NaN; }
            set { Coordinate().Easting = value; }
        }

        public double Northing
        {
            get { return CurrentCoordinate != null ? CurrentCoordinate.Northing : double.NaN; }
            set { Coordinate().Northing = value; }
        }

        public double Height
        {
            get { return CurrentCoordinate != null ? CurrentCoordinate.Height : double.NaN; }
            set { Coordinate().Height = value; }
        }

        private Coordinate Coordinate()
        {
            return CurrentCoordinate ?? (CurrentCoordinate = new Coordinate());
        }
    }

    /// <summary>
    /// Easting, northing, height (m), optionally with standard deviations.
    /// </summary>
    [DataContract]
    public class Coordinate
    {
        [DataMember]
        public double Easting { get; set; }

        [DataMember]
        public double Northing { get; set; }

        [DataMember]
        public double Height { get; set; }

        [DataMember]
        public Sigma Sigma { get; set; }

        public double HorizontalDistance
        {
            get { return Math.Sqrt(Easting * Easting + Northing * Northing); }
        }

        public static Coordinate operator -(Coordinate a, Coordinate b)
        {
            return new Coordinate { Easting = a.Easting - b.Easting, Northing = a.Northing - b.Northing, Height = a.Height - b.Height };
        }
    }

    [DataContract]
    public class Sigma
    {
        [DataMember]
        public double Easting { get; set; }

        [DataMember]
        public double Northing { get; set; }

        [DataMember]
        public double Height { get; set; }

        [DataMember]
        public double Omega { get; set; }

        [DataMember]
        public double Phi { get; set; }

        [DataMember]
        public double Kappa { get; set; }
    }

    [DataContract]
    public class GpsPosition
    {
        [DataMember]
        public double Latitude { get; set; }

        [DataMember]
        public double Longitude { get; set; }

        [DataMember]
        public string Source { get; set; }

        [DataMember]
        public DateTime ReceivedTime { get; set; }
    }

    /// <summary>
    /// A target as set up in the field. TotalHeight is Height plus the target's own offset.
    /// </summary>
    [DataContract]
    public class Target
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public double Height { get; set; }

        [DataMember]
        public double TotalHeight { get; set; }

        [DataMember]
        public string TypeName { get; set; }

        [DataMember]
        public TargetFitType FitType { get; set; }

        [DataMember]
        public double Diameter { get; set; }
    }

    /// <summary>
    /// A backsight observation of a setup calculation (Scan is the target scan), and its
    /// residual (Delta).
    /// </summary>
    [DataContract]
    public class Backsight
    {
        [DataMember]
        public Target Target { get; set; }

        [DataMember]
        public TargetScanResult Scan { get; set; }

        [DataMember]
        public Coordinate MeasuredCenter { get; set; }

        [DataMember]
        public Coordinate Delta { get; set; }

        public double DeltaHorizontalDistance
        {
            get { return Delta != null ? Delta.HorizontalDistance : 0; }
        }

        [DataMember]
        public bool UsedForCalculation { get; set; }
    }
}
