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
    /// Status codes returned by the native scanner interface; the numeric values must stay as
    /// listed to match it.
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
    /// Selects which of the three values in a temperature-dependent parameter applies.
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
    /// Values are fixed by the native interface, so misspelled member names must not be renumbered
    /// when renamed.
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
    public enum NotificationSeverity : int
    {
        Info = 0,
        Warning = 1,
        Error = 2,
        FatalError = 3,
    }
    /// <summary>
    /// Field order and types define the memory layout shared with native code; do not reorder or
    /// insert fields.
    /// </summary>
    public unsafe struct Pxx_KinematicsParametersRaw
    {
        internal Pxx_TemperatureDependentParameter Parameter1;
        internal Pxx_TemperatureDependentParameter Parameter2;
        internal Pxx_TemperatureDependentParameter Parameter3;
        internal Pxx_TemperatureDependentParameter Parameter4;
        internal Pxx_TemperatureDependentParameter Parameter5;
        internal Pxx_TemperatureDependentParameter Parameter6;
        internal Pxx_TemperatureDependentParameter Parameter7;
        internal Pxx_TemperatureDependentParameter Parameter8;
        internal Pxx_TemperatureDependentParameter Parameter9;
        internal Pxx_TemperatureDependentParameter Parameter10;
        internal Pxx_TemperatureDependentParameter Parameter11;
        internal Pxx_TemperatureDependentParameter Parameter12;
        internal float Scalar;
        /// <summary>
        /// Fixed-size inline buffer, which is why the struct is declared unsafe.
        /// </summary>
        internal fixed float Coefficients[4];
    }
    /// <summary>
    /// One value for each temperature in LookupTable_Temperature, in the same order.
    /// </summary>
    public struct Pxx_TemperatureDependentParameter
    {
        internal float Low;
        internal float Calibration;
        internal float High;
    }
    public struct Pxx_Version
    {
        internal uint Major;
        internal uint Minor;
        internal uint Patch;
        internal uint Build;
    }
    /// <summary>
    /// Names give point spacing at 10 m; each step halves the spacing of the previous one.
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
