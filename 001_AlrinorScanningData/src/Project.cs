/*
 * Data-contract model of a stored project: its setups and traverses, the stations derived from
 * them, disk state, a per-scan intensity curve, atmosphere corrections and small id records.
 * Project and Traverse keep their collections in private serialised lists and expose them as
 * sequences, with setters that copy the incoming sequence into a new list. Stations are worked out
 * from the setups each time they are read. UserIntensityMap sends both its forward and inverse
 * mapping through one piecewise-linear helper, and the inverse simply swaps the two point arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Alrinor.Scanning.Data
{
    /// <summary>
    /// What the store knows of a project without loading it. Name and Location together are
    /// unique; ModificationIndex grows with every save.
    /// </summary>
    [DataContract]
    public class ProjectInfo
    {
        /// <summary>
        /// Only id, name and scanner type are set here; Location, Size, counts and
        /// ModificationIndex keep their defaults, and DataSetVersion stays null until assigned.
        /// </summary>
        public ProjectInfo(Guid id, string name, ScannerType scannerType)
        {
            Id = id;
            Name = name;
            ScannerType = scannerType;
        }

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public ScannerType ScannerType { get; set; }

        [DataMember]
        public StorageLocation Location { get; set; }

        [DataMember]
        public long Size { get; set; }

        [DataMember]
        public int NumberOfControlPoints { get; set; }

        [DataMember]
        public uint ModificationIndex { get; set; }

        /// <summary>
        /// Format version of the project file as read or written.
        /// </summary>
        [DataMember]
        public Version DataSetVersion { get; set; }
    }

    [DataContract]
    public class Project
    {
        /// <summary>
        /// The private list carries the DataMember, so the contract serialiser stores the list
        /// itself while callers only see the IEnumerable property.
        /// </summary>
        [DataMember]
        private List<Setup> _setups = new List<Setup>();

        [DataMember]
        private List<Traverse> _traverses = new List<Traverse>();

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public StorageLocation Location { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Creator { get; set; }

        [DataMember]
        public DateTime Date { get; set; }

        public IEnumerable<Setup> Setups
        {
            // Returns the stored list, not a copy. Finish any enumeration before calling
            // RemoveSetup, because a List enumerator throws InvalidOperationException once the
            // list changes.
            get { return _setups; }
            // ToList copies the sequence, so later changes to the caller's collection do not reach
            // the project. A null value makes ToList throw ArgumentNullException.
            set { _setups = value.ToList(); }
        }

        public IEnumerable<Traverse> Traverses
        {
            get { return _traverses; }
            // Copies like the Setups setter, with the same ArgumentNullException on null.
            set { _traverses = value.ToList(); }
        }

        /// <summary>
        /// The setups grouped by their station point.
        /// </summary>
        public IEnumerable<Station> Stations
        {
            get
            {
                // LINQ defers this query, so it runs again on every enumeration and reflects the
                // current setups. Setups without a station point are dropped. Groups are keyed by
                // point Id, and the first setup's point stands for the group, in order of first
                // appearance. Example: A(P1), B(null), C(P1), D(P2) gives P1 with [A, C] and P2
                // with [D].
                return _setups.Where(s => s.StationPoint != null)
                              .GroupBy(s => s.StationPoint.Id)
                              .Select(g => new Station(g.First().StationPoint, g.ToList()));
            }
        }

        public void RemoveSetup(Setup setup)
        {
            // List.Remove uses Setup's Equals, removes only the first match and silently does
            // nothing when the setup is absent.
            _setups.Remove(setup);
        }
    }

    /// <summary>
    /// A station point and the setups ("ScanWorlds") over it.
    /// </summary>
    public class Station
    {
        public Station(Point stationPoint, IEnumerable<Setup> scanWorlds)
        {
            StationPoint = stationPoint;
            ScanWorlds = scanWorlds;
        }

        public Point StationPoint { get; private set; }

        public IEnumerable<Setup> ScanWorlds { get; private set; }
    }

    /// <summary>
    /// State of a disk location; equal when every field is equal.
    /// </summary>
    [DataContract]
    public class DiskInfo
    {
        [DataMember]
        public bool Available { get; set; }

        [DataMember]
        public ulong BytesFree { get; set; }

        [DataMember]
        public ulong TotalBytes { get; set; }

        [DataMember]
        public bool CanWrite { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as DiskInfo;
            // A null or non-DiskInfo argument gives false.
            return other != null && Available == other.Available && BytesFree == other.BytesFree
                && TotalBytes == other.TotalBytes && CanWrite == other.CanWrite;
        }

        public override int GetHashCode()
        {
            // Every field that Equals compares feeds the hash, so equal objects hash equally. The
            // two flags take separate bits (1 and 2) so they do not cancel each other out.
            return BytesFree.GetHashCode() ^ TotalBytes.GetHashCode() ^ (Available ? 1 : 0) ^ (CanWrite ? 2 : 0);
        }
    }

    public class LocationEventArgs : EventArgs
    {
        public LocationEventArgs(StorageLocation location)
        {
            Location = location;
        }

        public StorageLocation Location { get; private set; }
    }

    /// <summary>
    /// A traverse: setups in order, each looking back at the previous and ahead to the next.
    /// </summary>
    [DataContract]
    public class Traverse
    {
        [DataMember]
        private List<TraverseSetup> _traverseSetups = new List<TraverseSetup>();

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid ProjectId { get; set; }

        [DataMember]
        public string Name { get; set; }

        public int NoOfStations
        {
            // Counts the entries in the traverse list, one per station.
            get { return _traverseSetups.Count; }
        }

        [DataMember]
        public DateTime Date { get; set; }

        [DataMember]
        public TraverseState State { get; set; }

        [DataMember]
        public int LastStationIdx { get; set; }

        /// <summary>
        /// In station order.
        /// </summary>
        public IEnumerable<TraverseSetup> TraverseSetups
        {
            get { return _traverseSetups; }
            // Copies the sequence; list order is station order, so callers must pass setups
            // already ordered.
            set { _traverseSetups = value.ToList(); }
        }
    }

    [DataContract]
    public class TraverseSetup
    {
        [DataMember]
        public Guid SetupId { get; set; }

        [DataMember]
        public Guid ForesightResultId { get; set; }

        [DataMember]
        public bool CanClose { get; set; }
    }

    /// <summary>
    /// The user's intensity curve of one scan (Id is the scan result's id): piecewise linear
    /// through (0,0), (X1,Y1), (X2,Y2) and (1,1).
    /// </summary>
    [DataContract]
    public class UserIntensityMap
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public float X1 { get; set; }

        [DataMember]
        public float Y1 { get; set; }

        [DataMember]
        public float X2 { get; set; }

        [DataMember]
        public float Y2 { get; set; }

        public double AdjustIntensity(double intensity)
        {
            // Example with X1 = 0.25, Y1 = 0.5, X2 = 0.75, Y2 = 0.9 and intensity 0.5: the segment
            // is (0.25, 0.5) to (0.75, 0.9), width 0.5, result 0.5 + 0.25 · 0.4 / 0.5 = 0.7.
            return Map(intensity, new double[] { 0, X1, X2, 1 }, new double[] { 0, Y1, Y2, 1 });
        }

        public float AdjustIntensity(float intensity)
        {
            // Computes in double and narrows the result back to float.
            return (float)AdjustIntensity((double)intensity);
        }

        /// <summary>
        /// Undoes AdjustIntensity.
        /// </summary>
        public double AdjustInverseIntensity(double intensity)
        {
            // With the curve above, 0.7 falls between Y1 = 0.5 and Y2 = 0.9 and maps back to 0.25
            // + 0.2 · 0.5 / 0.4 = 0.5. The round trip is exact only where the curve strictly
            // rises; a flat stretch cannot be undone.
            return Map(intensity, new double[] { 0, Y1, Y2, 1 }, new double[] { 0, X1, X2, 1 });
        }

        public float AdjustInverseIntensity(float intensity)
        {
            return (float)AdjustInverseIntensity((double)intensity);
        }

        // Values outside 0..1 (negative means no data) are returned unchanged.
        private static double Map(double x, double[] xs, double[] ys)
        {
            if (x < 0 || x > 1)
            {
                return x;
            }

            // Picks the first segment whose right end is at or beyond x. Because xs starts at 0,
            // an x of 0 lands in the first segment and maps to 0 unless X1 is 0.
            for (var i = 1; i < xs.Length; i++)
            {
                if (x <= xs[i])
                {
                    var width = xs[i] - xs[i - 1];
                    // A zero or negative width, from repeated or descending points such as X1 ==
                    // X2, yields the segment's right value instead of dividing by zero.
                    return width <= 0 ? ys[i] : ys[i - 1] + (x - xs[i - 1]) * (ys[i] - ys[i - 1]) / width;
                }
            }

            // The last point is 1 and x is at most 1 here, so the loop returns for every number.
            // Only NaN, which fails every comparison, reaches this line.
            return 1;
        }
    }

    public interface IGeometricCorrection
    {
    }

    /// <summary>
    /// Atmosphere and scale corrections of a scan (ppm). Equal when all values are equal; the
    /// id does not count.
    /// </summary>
    [DataContract]
    public class EnvironmentalCorrection : IGeometricCorrection
    {
        /// <summary>
        /// The standard atmosphere the instrument uses when nothing else is set: 12 °C,
        /// 1013.25 hPa, no corrections.
        /// </summary>
        public static EnvironmentalCorrection LsaCorrection
        {
            // Builds a new instance on each read, so a caller may change the result without
            // affecting anyone else. The fields not set here stay 0 and false.
            get { return new EnvironmentalCorrection { Temperature = 12, Pressure = 1013.25 }; }
        }

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public double Temperature { get; set; }

        [DataMember]
        public double Pressure { get; set; }

        [DataMember]
        public double GroundHeight { get; set; }

        [DataMember]
        public double UserDefCorrection { get; set; }

        [DataMember]
        public double AtmosphericCorrection { get; set; }

        [DataMember]
        public double GeometricCorrection { get; set; }

        [DataMember]
        public bool ApplyGeometricToScans { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as EnvironmentalCorrection;
            // Doubles are compared with ==, so a NaN in any field makes two otherwise identical
            // corrections unequal.
            return other != null && Temperature == other.Temperature && Pressure == other.Pressure
                && GroundHeight == other.GroundHeight && UserDefCorrection == other.UserDefCorrection
                && AtmosphericCorrection == other.AtmosphericCorrection && GeometricCorrection == other.GeometricCorrection
                && ApplyGeometricToScans == other.ApplyGeometricToScans;
        }

        public override int GetHashCode()
        {
            // Uses a subset of the fields that Equals compares, which keeps equal objects hashing
            // equally. Corrections that differ only in GroundHeight, UserDefCorrection or
            // ApplyGeometricToScans share a hash.
            return Temperature.GetHashCode() ^ Pressure.GetHashCode() ^ AtmosphericCorrection.GetHashCode() ^ GeometricCorrection.GetHashCode();
        }
    }

    public interface IAtmosphericCorrection
    {
    }

    /// <summary>
    /// The atmospheric correction of a scan result, for display.
    /// </summary>
    public class ScanAtmosphericCorrection : IAtmosphericCorrection
    {
        public ScanAtmosphericCorrection(ScanResult scanResult)
        {
            // Keeps the reference to the scan result and copies nothing from it.
            ScanResult = scanResult;
        }

        public ScanResult ScanResult { get; private set; }
    }

    [DataContract]
    public class Tag
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid ProjectId { get; set; }

        [DataMember]
        public BlobSliceData Blob { get; set; }
    }

    [DataContract]
    public class Thumbnail
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid ProjectId { get; set; }

        /// <summary>
        /// The stored image (a blob slice, despite the name).
        /// </summary>
        [DataMember]
        public BlobSliceData BlobData { get; set; }
    }

    [DataContract]
    public class Link
    {
        [DataMember]
        public Guid FromSetupId { get; set; }

        [DataMember]
        public Guid ToSetupId { get; set; }
    }

    [DataContract]
    public class Bundle
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid ProjectId { get; set; }
    }

    [DataContract]
    public class SetupPose
    {
        [DataMember]
        public Guid SetupId { get; set; }
    }
}
