using System;

namespace Alrinor.Scanning.Data
{
    /// <summary>
    /// Where a project is stored. Internal and External are disk locations polled by the
    /// FileSystemManager; DisplayFolder is the data copy tool's local display folder.
    /// </summary>
    public enum StorageLocation
    {
        Internal = 0,
        External = 1,
        DisplayFolder = 2,
    }

    public enum DataChange
    {
        Insert,
        Update,
        Delete,
    }

    /// <summary>
    /// Stored as a number in the project file. Undefined and Unspecified are one value.
    /// </summary>
    public enum ScannerType
    {
        Unspecified = 0,
        Undefined = Unspecified,
    }

    public enum SetupMethod
    {
        Standard = 0,
        QuickOrientation = 1,
        SetAzimuth = 2,
        CheckBacksight = 3,
        Resection4 = 4,
        KnownBacksight = 5,
        Resection6 = 6,
    }

    public enum FieldOfViewType
    {
        Scan = 0,
        Window = 1,
    }

    public enum RangeScanMode
    {
        Range120Meter = 0,
        Range270Meter = 1,
        Range570Meter = 2,
        Range1000Meter = 3,
    }

    public enum TargetScanResultState
    {
        Estimated = 0,
        Complete = 1,
    }

    public enum TargetFitType
    {
        Planar = 0,
        Convex = 1,
    }

    /// <summary>
    /// Faces of a target or double scan. Face1 is the front, Face2 the back; Both is either.
    /// </summary>
    [Flags]
    public enum Face
    {
        None = 0,
        Face1 = 1,
        Face2 = 2,
        Back = Face2,
        Both = Face1 | Face2,
    }

    /// <summary>
    /// The names are part of the LWPO file names ("S_Calib.lwpo").
    /// </summary>
    public enum LwpoType
    {
        Calib = 0,
        Pretrack = 1,
        Posttrack = 2,
    }

    public enum IntensityColorMap
    {
        Standard = 0,
        Cyclone = 1,
    }

    public enum TraverseState
    {
        Open = 0,
        Closed = 1,
        Adjusted = 2,
    }

    public enum WhiteBalance
    {
        Auto = 0,
        Daylight = 1,
        Cloudy = 2,
        Tungsten = 3,
        Fluorescent = 4,
    }

    public enum ScanStoreFaultType
    {
        Unknown = 0,
        NotFound = 1,
        NotAuthorized = 2,
    }
}
