using System;
using Alrinor.Scanning.Data;

namespace Alrinor.Scanning.Measurement
{
    /// <summary>
    /// The temperature a lookup table is generated for: the low and high ends of the operating
    /// range or the calibration temperature.
    /// </summary>
    public enum LookupTableTemperature
    {
        Low,
        Calibration,
        High
    }

    /// <summary>
    /// A length; stored in meters.
    /// </summary>
    public struct Distance
    {
        private readonly double _meters;

        private Distance(double meters)
        {
            _meters = meters;
        }

        public static Distance FromMeters(double meters)
        {
            return new Distance(meters);
        }

        public double Meters { get { return _meters; } }
    }

    /// <summary>
    /// A scan resolution given as the point spacing (DistanceStep) at a distance (At), e.g. 6.3 mm
    /// at 10 m. The angle between points is DistanceStep / At.
    /// </summary>
    public class AngularResolution
    {
        public AngularResolution(Distance distanceStep, Distance at)
        {
            DistanceStep = distanceStep;
            At = at;
        }

        public Distance DistanceStep { get; private set; }
        public Distance At { get; private set; }

        public double Radians { get { return DistanceStep.Meters / At.Meters; } }

        /// <summary>
        /// The same angle expressed as the spacing at another distance.
        /// </summary>
        public AngularResolution ReprojectDistance(Distance at)
        {
            return new AngularResolution(Distance.FromMeters(Radians * at.Meters), at);
        }
    }

    /// <summary>
    /// What a scanner type offers.
    /// </summary>
    public interface IFeatureTable
    {
        ScannerType ScannerType { get; }
        RangeScanMode MaxRangeMode { get; }
        bool HasSensitivity { get; }
    }

    public static class FeatureTableHelper
    {
        private class FeatureTable : IFeatureTable
        {
            public ScannerType ScannerType { get; set; }
            public RangeScanMode MaxRangeMode { get; set; }
            public bool HasSensitivity { get; set; }
        }

        /// <summary>
        /// The scanner type named by a setup's instrument type; an unknown name gives Unspecified.
        /// </summary>
        public static ScannerType GetScannerType(string instrumentType)
        {
            ScannerType type;
            if (instrumentType != null && Enum.TryParse(instrumentType.Trim(), true, out type) && Enum.IsDefined(typeof(ScannerType), type))
                return type;
            return ScannerType.Unspecified;
        }

        /// <summary>
        /// The feature table of a scanner type. Only the unspecified type is known, and it is not
        /// limited: all range modes, quality shown as a level number.
        /// </summary>
        public static IFeatureTable Get(ScannerType scannerType)
        {
            return new FeatureTable { ScannerType = scannerType, MaxRangeMode = RangeScanMode.Range1000Meter, HasSensitivity = false };
        }
    }

    public interface IQualityCalculations
    {
        /// <summary>
        /// Zero-based quality level of a range scan with the given quality setting, point spacing at
        /// 10 m (meters) and range mode.
        /// </summary>
        int GetQualityIndex(double quality, double distanceStepAt10m, RangeScanMode rangeScanMode);
    }

    public static class QualityCalulationsFactory
    {
        private class QualityCalculations : IQualityCalculations
        {
            public int GetQualityIndex(double quality, double distanceStepAt10m, RangeScanMode rangeScanMode)
            {
                // The stored quality is the level itself for every known scanner type.
                return Math.Max(0, (int)Math.Round(quality));
            }
        }

        public static IQualityCalculations Create(ScannerType scannerType)
        {
            return new QualityCalculations();
        }
    }
}
