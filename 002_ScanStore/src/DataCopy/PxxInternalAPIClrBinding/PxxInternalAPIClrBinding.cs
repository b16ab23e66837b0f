/*
 * Enums and structs with explicit integer values and plain field layouts; the IntPtr aliases above
 * give opaque handles readable names.
 */
using System;
using XChannel = System.IntPtr;
using XList = System.IntPtr;
using XMap = System.IntPtr;
using XAsyncCall = System.IntPtr;
using NotificationListenerHandle = System.IntPtr;
using XStream = System.IntPtr;
using BatteryPowerListenerHandle = System.IntPtr;
using System.Runtime.CompilerServices;

namespace DataCopy.PxxInternalAPIClrBinding
{
    /// <summary>
    /// Ok is 0 and the other codes run consecutively from 1 to 26.
    /// </summary>
    public enum Error : int
    {
        Ok = 0,
        InvalidInstanceHandle = 1,
        InvalidOperation = 2,
        InvalidArgument = 3,
        InvalidResult = 4,
        DependencyError = 5,
        Timeout = 6,
        ConnectionError = 7,
        SessionError = 8,
        FileError = 9,
        InternalError = 10,
        StreamError = 11,
        LocationError = 12,
        ApiNotInitialized = 13,
        MergeConflict = 14,
        ResourceMissing = 15,
        InitializationFailure = 16,
        AuthenticationFailure = 17,
        DeviceShuttingDown = 18,
        FirmwareOutdated = 19,
        FirmwareIncompatible = 20,
        FeatureNotAvailable = 21,
        InsufficientThreads = 22,
        ResourceAlreadyExists = 23,
        InvalidPath = 24,
        MeasurementStartError = 25,
        InvalidEncoding = 26,
    }
    /// <summary>
    /// Three temperature points for lookup tables, with Calibration between Low and High.
    /// </summary>
    public enum LookupTable_Temperature : int
    {
        Low = 0,
        Calibration = 1,
        High = 2,
    }
    public enum NotificationCategory : int
    {
        General = 0,
        Measurement = 1,
        Data = 2,
        System = 3,
        LookupTableGeneration = 4,
    }
    /// <summary>
    /// Codes run consecutively from 0 to 18; codes 16 to 18 report the outcome of lookup table
    /// generation, which also has its own value, 4, in NotificationCategory.
    /// </summary>
    public enum NotificationCode : int
    {
        InternalError = 0,
        NotEnoughSpaceInDisk = 1,
        MeasurementFinished = 2,
        NoProjectSpecified = 3,
        InvalidProject = 4,
        TiltOutOfRange = 5,
        PrismDetected = 6,
        TargetAtElevationCutoff = 7,
        QualityNotSuproted = 8,
        RangeModeNotSupported = 9,
        LongRangeModesNotSuported = 10,
        ResolutionNotSupported = 11,
        SensitivityNotSupported = 12,
        HighSensitivityNotSupported = 13,
        SensorNotReady = 14,
        EDMNotReady = 15,
        LookupTableGenerationFinished = 16,
        LookupTableGenerationCanceled = 17,
        LookupTableGenerationFailed = 18,
    }
    /// <summary>
    /// Severities ascend from Info (0) to FatalError (3).
    /// </summary>
    public enum NotificationSeverity : int
    {
        Info = 0,
        Warning = 1,
        Error = 2,
        FatalError = 3,
    }
    /// <summary>
    /// Twelve three-float parameters of 12 bytes each, then the calibration temperature and an
    /// inline four-float array, in sequential order: 144 + 4 + 16 = 164 bytes. The fixed buffer is
    /// why the struct is unsafe.
    /// </summary>
    public unsafe struct Pxx_KinematicsParametersRaw
    {
        internal Pxx_TemperatureDependentParameter lambda1;
        internal Pxx_TemperatureDependentParameter lambda2;
        internal Pxx_TemperatureDependentParameter mu;
        internal Pxx_TemperatureDependentParameter eps;
        internal Pxx_TemperatureDependentParameter s_oy;
        internal Pxx_TemperatureDependentParameter deltaElevation;
        internal Pxx_TemperatureDependentParameter m_ox;
        internal Pxx_TemperatureDependentParameter rangeScale;
        internal Pxx_TemperatureDependentParameter rangeOffset;
        internal Pxx_TemperatureDependentParameter L0;
        internal Pxx_TemperatureDependentParameter L1;
        internal Pxx_TemperatureDependentParameter L2;
        internal float calibrationTemperatureInCelsius;
        internal fixed float Coefficients[4];
    }
    /// <summary>
    /// A kinematic parameter: its value at the calibration temperature, the user offset and the
    /// change per degree (see Pxx_KinematicsParameters).
    /// </summary>
    public struct Pxx_TemperatureDependentParameter
    {
        internal float offset;
        internal float user_offset;
        internal float delta_p;
    }
    /// <summary>
    /// Four 32-bit parts, 16 bytes in all, in Major, Minor, Patch, Build order.
    /// </summary>
    public struct Pxx_Version
    {
        internal uint Major;
        internal uint Minor;
        internal uint Patch;
        internal uint Build;
    }
    /// <summary>
    /// Each step roughly halves the point spacing at 10 m, from 50 mm at 0 to 0.8 mm at 6.
    /// </summary>
    public enum ScanResolution : int
    {
        Res50mmAt10m = 0,
        Res25mmAt10m = 1,
        Res12mm5At10m = 2,
        Res6mm3At10m = 3,
        Res3mm1At10m = 4,
        Res1mm6At10m = 5,
        Res0mm8At10m = 6,
    }
}
