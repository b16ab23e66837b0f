namespace Alrinor.Scanning.Data
{
    using System;
    using System.Linq;

    /// <summary>
    /// Hand-written members of the typed DataSet: the current file format version, the record
    /// types, the constant lookup tables and the version stamp.
    /// </summary>
    public partial class DataSetScanning
    {
        /// <summary>
        /// Current project file format. All four parts are written into the file header.
        /// </summary>
        public static readonly Version Version = new Version(3, 35, 0, 0);

        /// <summary>
        /// Record type tags of the project file that the serializers name; the values equal DataSetScanningSerializerV1.ItemType.
        /// </summary>
        public enum ElementTypes : byte
        {
            Result = 6,
            RangeData = 7,
            Picture = 8,
            TargetScan = 9,
            BackSight = 10,
        }

        // Ids of the small lookup tables (coordinate, setup, result state, target fit and scan
        // mode types); the enums stored in these columns all lie in this range.
        private const int LookupIdCount = 10;

        /// <summary>
        /// Fills the constant lookup tables. Every id a project file refers to must be present,
        /// since the loaders look them up and the foreign keys check them.
        /// </summary>
        public void LoadEnumValues()
        {
            foreach (var id in new[] { ActivityTypeId.None, ActivityTypeId.ScanRange, ActivityTypeId.ScanImage, ActivityTypeId.MeasureDistance,
                                       ActivityTypeId.ScanTarget, ActivityTypeId.CalculateSetup, ActivityTypeId.ScanExtImage })
            {
                ActivityType.Rows.Add(id);
            }

            // 0 stands for "no blob" (pictures and range data without a path).
            var binaryTypes = Enum.GetValues(typeof(global::Alrinor.Scanning.BinaryType)).Cast<object>().Select(Convert.ToInt32);
            foreach (var id in new[] { 0 }.Concat(binaryTypes).Distinct())
            {
                BinaryType.Rows.Add(id);
            }

            for (var id = 0; id < LookupIdCount; id++)
            {
                CoordinateType.Rows.Add(id);
                SetupType.Rows.Add(id);
                ResultState.Rows.Add(id);
                TargetFitType.Rows.Add(id);
                ScanModeType.Rows.Add(id);
            }
        }

        /// <summary>
        /// Records the current format version in VersionHistory unless it is already the last entry.
        /// </summary>
        public void UpdateVersion()
        {
            var last = VersionHistory.LastOrDefault();
            if (last != null && new Version(last.Major, last.Minor, last.Build, last.Revision) == Version)
            {
                return;
            }

            VersionHistory.AddVersionHistoryRow(Version.Major, Version.Minor, Version.Build, Version.Revision, DateTime.Now);
        }

        public partial class ResultDataTable
        {
            /// <summary>
            /// The 3.21 result layout (DataSetScanningSerializerV22) carries one more int in each
            /// group of four; the last of each group has no column and is dropped.
            /// </summary>
            public ResultRow AddResultRow(Guid ResultId, string Name, Guid ActivityId, ActivityTypeRow parentActivityTypeRowByFK_Result_ActivityType,
                Guid ExecutionContext, string ScannerSerialNo, SetupRow parentSetupRowByFK_ActivityResult_Setup, ResultStateRow parentResultStateRowByFK_ResultState,
                DateTime Started, DateTime Finished, long TotalSize, string ErrorMessage, double AzimuthCenter, double AzimuthRange,
                double ElevationCenter, double ElevationRange, int NoOfLinesHorizontal, int NoOfLinesVertical, CoordinateRow parentCoordinateRowByFK_Result_Coordinate,
                int NumReturns, int NumScannedLines, int NumInvalidTiltLines, int unusedInt1, bool CompensatorState,
                int ScanMode, int NumberOfBackScanLines, int ScanQuality, int unusedInt2, bool UpsideDown, string ScannerHardwareRevision,
                EnvironmentalCorrectionRow parentEnvironmentalCorrectionRowByEnvironmentalCorrection_Result, bool DoubleScan)
            {
                return AddResultRow(ResultId, Name, ActivityId, parentActivityTypeRowByFK_Result_ActivityType, ExecutionContext, ScannerSerialNo,
                    parentSetupRowByFK_ActivityResult_Setup, parentResultStateRowByFK_ResultState, Started, Finished, TotalSize, ErrorMessage,
                    AzimuthCenter, AzimuthRange, ElevationCenter, ElevationRange, NoOfLinesHorizontal, NoOfLinesVertical,
                    parentCoordinateRowByFK_Result_Coordinate, NumReturns, NumScannedLines, NumInvalidTiltLines, CompensatorState,
                    ScanMode, NumberOfBackScanLines, ScanQuality, UpsideDown, ScannerHardwareRevision,
                    parentEnvironmentalCorrectionRowByEnvironmentalCorrection_Result, DoubleScan);
            }
        }
    }
}

namespace Alrinor.Scanning.Data.DataSetScanningTableAdapters
{
}
