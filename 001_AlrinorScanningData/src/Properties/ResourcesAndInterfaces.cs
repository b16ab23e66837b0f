/*
 * Serves localized display text for the scanning data layer's type and state values, and declares
 * the contracts that layer is built on. Every text property goes through one lazily created
 * ResourceManager, and all of them share a single static culture, so setting Culture changes the
 * result of every later lookup. The interfaces describe blob storage written as slices, project
 * formats that create those blobs and manage project folders, a file-system manager that tracks
 * storage locations and project infos, and a scan store that is given its project format through
 * SetProjectFormat.
 */
namespace Alrinor.Scanning.Data.Properties {
    /// <summary>
    /// Strongly typed access to the embedded resource table
    /// "Alrinor.Scanning.Data.Properties.Resources". Every member is static, so the class holds no
    /// per-instance state, and each property below is a keyed lookup with no caching of the
    /// returned string.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        /// <summary>
        /// Filled on the first read of ResourceManager and reused afterwards. While it is still
        /// null, no resource has been looked up yet.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Culture passed to every GetString call below. It stays null until Culture is assigned,
        /// and a null culture makes ResourceManager use the thread's current UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// The constructor is empty because every member is static. Creating an instance gives
        /// access to nothing extra.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        /// EditorBrowsable Advanced only hides this property from default IntelliSense listings; it
        /// stays fully callable.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Lazy creation: the manager is built on the first access, not when the class
                // loads. The base name must match the embedded resource's manifest name exactly,
                // or the first GetString throws MissingManifestResourceException.
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Alrinor.Scanning.Data.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        /// Process-wide setting shared by every text property here. Assigning a culture changes
        /// what all later lookups return, and assigning null goes back to the thread's current UI
        /// culture.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            // No validation takes place, and the new value affects only lookups made after this
            // assignment; strings already read are not updated.
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// Each property passes its own name as the key. ResourceManager falls back from the
        /// specific culture to the neutral resources, and returns null only when no resource set
        /// contains the key. Renaming a property is harmless, but the quoted key must keep matching
        /// the resource entry.
        /// </summary>
        internal static string StringActivityGroupKnownBackSight {
            get {
                return ResourceManager.GetString("StringActivityGroupKnownBackSight", resourceCulture);
            }
        }
        
        /// <summary>
        /// The None key of the activity group labels; each label family below has its own None
        /// entry.
        /// </summary>
        internal static string StringActivityGroupNone {
            get {
                return ResourceManager.GetString("StringActivityGroupNone", resourceCulture);
            }
        }
        
        internal static string StringActivityGroupResection {
            get {
                return ResourceManager.GetString("StringActivityGroupResection", resourceCulture);
            }
        }
        
        internal static string StringActivityGroupSetAzimuth {
            get {
                return ResourceManager.GetString("StringActivityGroupSetAzimuth", resourceCulture);
            }
        }
        
        internal static string StringActivityGroupTargetPick {
            get {
                return ResourceManager.GetString("StringActivityGroupTargetPick", resourceCulture);
            }
        }
        
        internal static string StringActivityGroupTypeScan {
            get {
                return ResourceManager.GetString("StringActivityGroupTypeScan", resourceCulture);
            }
        }
        
        /// <summary>
        /// Sub-type label keys. The digits and word order belong to the key names and must match
        /// the resource file character for character.
        /// </summary>
        internal static string StringActivitySubTypeHds3 {
            get {
                return ResourceManager.GetString("StringActivitySubTypeHds3", resourceCulture);
            }
        }
        
        internal static string StringActivitySubTypeHds6 {
            get {
                return ResourceManager.GetString("StringActivitySubTypeHds6", resourceCulture);
            }
        }
        
        internal static string StringActivitySubTypeHdsBlackWhite {
            get {
                return ResourceManager.GetString("StringActivitySubTypeHdsBlackWhite", resourceCulture);
            }
        }
        
        internal static string StringActivitySubTypeHdsSphere {
            get {
                return ResourceManager.GetString("StringActivitySubTypeHdsSphere", resourceCulture);
            }
        }
        
        /// <summary>
        /// The None sub-type key is listed between the Hds and Twin keys because the properties are
        /// sorted by key name, not grouped by meaning.
        /// </summary>
        internal static string StringActivitySubTypeNone {
            get {
                return ResourceManager.GetString("StringActivitySubTypeNone", resourceCulture);
            }
        }
        
        internal static string StringActivitySubTypeTwinBottom020 {
            get {
                return ResourceManager.GetString("StringActivitySubTypeTwinBottom020", resourceCulture);
            }
        }
        
        internal static string StringActivitySubTypeTwinBottomWithExtension {
            get {
                return ResourceManager.GetString("StringActivitySubTypeTwinBottomWithExtension", resourceCulture);
            }
        }
        
        internal static string StringActivitySubTypeTwinTop190 {
            get {
                return ResourceManager.GetString("StringActivitySubTypeTwinTop190", resourceCulture);
            }
        }
        
        internal static string StringActivitySubTypeTwinTopExtension215 {
            get {
                return ResourceManager.GetString("StringActivitySubTypeTwinTopExtension215", resourceCulture);
            }
        }
        
        /// <summary>
        /// Activity type label keys. Lookups are case-sensitive unless ResourceManager.IgnoreCase
        /// is set, so "Backsight" here and "BackSight" in the group key above are two separate
        /// resource entries.
        /// </summary>
        internal static string StringActivityTypeCalculateKnownBacksight {
            get {
                return ResourceManager.GetString("StringActivityTypeCalculateKnownBacksight", resourceCulture);
            }
        }
        
        internal static string StringActivityTypeCalculateResection {
            get {
                return ResourceManager.GetString("StringActivityTypeCalculateResection", resourceCulture);
            }
        }
        
        internal static string StringActivityTypeCalculateSetAzimuth {
            get {
                return ResourceManager.GetString("StringActivityTypeCalculateSetAzimuth", resourceCulture);
            }
        }
        
        internal static string StringActivityTypeFindTargetCenter {
            get {
                return ResourceManager.GetString("StringActivityTypeFindTargetCenter", resourceCulture);
            }
        }
        
        internal static string StringActivityTypeMeasureDistance {
            get {
                return ResourceManager.GetString("StringActivityTypeMeasureDistance", resourceCulture);
            }
        }
        
        internal static string StringActivityTypeNone {
            get {
                return ResourceManager.GetString("StringActivityTypeNone", resourceCulture);
            }
        }
        
        internal static string StringActivityTypeScanImage {
            get {
                return ResourceManager.GetString("StringActivityTypeScanImage", resourceCulture);
            }
        }
        
        internal static string StringActivityTypeScanRange {
            get {
                return ResourceManager.GetString("StringActivityTypeScanRange", resourceCulture);
            }
        }
        
        internal static string StringActivityTypeScanRangeAndImage {
            get {
                return ResourceManager.GetString("StringActivityTypeScanRangeAndImage", resourceCulture);
            }
        }
        
        internal static string StringActivityTypeScanTarget {
            get {
                return ResourceManager.GetString("StringActivityTypeScanTarget", resourceCulture);
            }
        }
        
        /// <summary>
        /// Attachment type labels, one key per image format plus None.
        /// </summary>
        internal static string StringAttachmentTypeImageBmp {
            get {
                return ResourceManager.GetString("StringAttachmentTypeImageBmp", resourceCulture);
            }
        }
        
        internal static string StringAttachmentTypeImageJpg {
            get {
                return ResourceManager.GetString("StringAttachmentTypeImageJpg", resourceCulture);
            }
        }
        
        internal static string StringAttachmentTypeImagePng {
            get {
                return ResourceManager.GetString("StringAttachmentTypeImagePng", resourceCulture);
            }
        }
        
        internal static string StringAttachmentTypeNone {
            get {
                return ResourceManager.GetString("StringAttachmentTypeNone", resourceCulture);
            }
        }
        
        /// <summary>
        /// Binary type label keys. Each is an independent entry, so adding a binary type needs both
        /// a resource entry and a property here.
        /// </summary>
        internal static string StringBinaryTypeC10Image {
            get {
                return ResourceManager.GetString("StringBinaryTypeC10Image", resourceCulture);
            }
        }
        
        internal static string StringBinaryTypeGpsTimestamp {
            get {
                return ResourceManager.GetString("StringBinaryTypeGpsTimestamp", resourceCulture);
            }
        }
        
        internal static string StringBinaryTypeNone {
            get {
                return ResourceManager.GetString("StringBinaryTypeNone", resourceCulture);
            }
        }
        
        internal static string StringBinaryTypePpsIn {
            get {
                return ResourceManager.GetString("StringBinaryTypePpsIn", resourceCulture);
            }
        }
        
        internal static string StringBinaryTypePpsOut {
            get {
                return ResourceManager.GetString("StringBinaryTypePpsOut", resourceCulture);
            }
        }
        
        internal static string StringBinaryTypeRangeKinAndTiltApplied {
            get {
                return ResourceManager.GetString("StringBinaryTypeRangeKinAndTiltApplied", resourceCulture);
            }
        }
        
        internal static string StringBinaryTypeRangeKinApplied {
            get {
                return ResourceManager.GetString("StringBinaryTypeRangeKinApplied", resourceCulture);
            }
        }
        
        internal static string StringBinaryTypeRangeUncorrected {
            get {
                return ResourceManager.GetString("StringBinaryTypeRangeUncorrected", resourceCulture);
            }
        }
        
        internal static string StringBinaryTypeTilt {
            get {
                return ResourceManager.GetString("StringBinaryTypeTilt", resourceCulture);
            }
        }
        
        /// <summary>
        /// Instrument type labels, with None listed first by key order.
        /// </summary>
        internal static string StringInstrumentTypeNone {
            get {
                return ResourceManager.GetString("StringInstrumentTypeNone", resourceCulture);
            }
        }
        
        internal static string StringInstrumentTypeScanStationC10 {
            get {
                return ResourceManager.GetString("StringInstrumentTypeScanStationC10", resourceCulture);
            }
        }
        
        internal static string StringInstrumentTypeScanStationP20 {
            get {
                return ResourceManager.GetString("StringInstrumentTypeScanStationP20", resourceCulture);
            }
        }
        
        /// <summary>
        /// Measurement mode labels.
        /// </summary>
        internal static string StringMeasurementModeAverageOverFourPoints {
            get {
                return ResourceManager.GetString("StringMeasurementModeAverageOverFourPoints", resourceCulture);
            }
        }
        
        internal static string StringMeasurementModeMovingAverageOverFourPoints {
            get {
                return ResourceManager.GetString("StringMeasurementModeMovingAverageOverFourPoints", resourceCulture);
            }
        }
        
        internal static string StringMeasurementModeNone {
            get {
                return ResourceManager.GetString("StringMeasurementModeNone", resourceCulture);
            }
        }
        
        internal static string StringMeasurementModeSingleShot {
            get {
                return ResourceManager.GetString("StringMeasurementModeSingleShot", resourceCulture);
            }
        }
        
        /// <summary>
        /// Standalone label with no family prefix, looked up the same way as the others.
        /// </summary>
        internal static string StringNotActive {
            get {
                return ResourceManager.GetString("StringNotActive", resourceCulture);
            }
        }
        
        /// <summary>
        /// Point type labels.
        /// </summary>
        internal static string StringPointTypeImported {
            get {
                return ResourceManager.GetString("StringPointTypeImported", resourceCulture);
            }
        }
        
        internal static string StringPointTypeManual {
            get {
                return ResourceManager.GetString("StringPointTypeManual", resourceCulture);
            }
        }
        
        internal static string StringPointTypeMeasured {
            get {
                return ResourceManager.GetString("StringPointTypeMeasured", resourceCulture);
            }
        }
        
        internal static string StringPointTypeNone {
            get {
                return ResourceManager.GetString("StringPointTypeNone", resourceCulture);
            }
        }
        
        internal static string StringPointTypeSetup {
            get {
                return ResourceManager.GetString("StringPointTypeSetup", resourceCulture);
            }
        }
        
        internal static string StringPointTypeTraverse {
            get {
                return ResourceManager.GetString("StringPointTypeTraverse", resourceCulture);
            }
        }
        
        /// <summary>
        /// The misspelling "Jugement" is part of the resource keys. Correcting it in the quoted
        /// string without changing the resource file would make these getters return null.
        /// </summary>
        internal static string StringResultJugementNone {
            get {
                return ResourceManager.GetString("StringResultJugementNone", resourceCulture);
            }
        }
        
        internal static string StringResultJugementNotOk {
            get {
                return ResourceManager.GetString("StringResultJugementNotOk", resourceCulture);
            }
        }
        
        internal static string StringResultJugementOk {
            get {
                return ResourceManager.GetString("StringResultJugementOk", resourceCulture);
            }
        }
        
        internal static string StringResultJugementUseForSetup {
            get {
                return ResourceManager.GetString("StringResultJugementUseForSetup", resourceCulture);
            }
        }
        
        /// <summary>
        /// Result type labels, covering running, finished, calculated and the two aborted cases.
        /// </summary>
        internal static string StringResultTypeAbortedByError {
            get {
                return ResourceManager.GetString("StringResultTypeAbortedByError", resourceCulture);
            }
        }
        
        internal static string StringResultTypeAbortedByUser {
            get {
                return ResourceManager.GetString("StringResultTypeAbortedByUser", resourceCulture);
            }
        }
        
        internal static string StringResultTypeCalculated {
            get {
                return ResourceManager.GetString("StringResultTypeCalculated", resourceCulture);
            }
        }
        
        internal static string StringResultTypeFinished {
            get {
                return ResourceManager.GetString("StringResultTypeFinished", resourceCulture);
            }
        }
        
        internal static string StringResultTypeNone {
            get {
                return ResourceManager.GetString("StringResultTypeNone", resourceCulture);
            }
        }
        
        internal static string StringResultTypeRunning {
            get {
                return ResourceManager.GetString("StringResultTypeRunning", resourceCulture);
            }
        }
        
        /// <summary>
        /// Setup type labels. This family and the activity group family both have KnownBacksight,
        /// Resection and SetAzimuth keys, but each family has its own entries.
        /// </summary>
        internal static string StringSetupTypeCheckBacksight {
            get {
                return ResourceManager.GetString("StringSetupTypeCheckBacksight", resourceCulture);
            }
        }
        
        internal static string StringSetupTypeKnownBacksight {
            get {
                return ResourceManager.GetString("StringSetupTypeKnownBacksight", resourceCulture);
            }
        }
        
        internal static string StringSetupTypeNone {
            get {
                return ResourceManager.GetString("StringSetupTypeNone", resourceCulture);
            }
        }
        
        internal static string StringSetupTypeResection {
            get {
                return ResourceManager.GetString("StringSetupTypeResection", resourceCulture);
            }
        }
        
        internal static string StringSetupTypeSetAzimuth {
            get {
                return ResourceManager.GetString("StringSetupTypeSetAzimuth", resourceCulture);
            }
        }
        
        internal static string StringSetupTypeStandard {
            get {
                return ResourceManager.GetString("StringSetupTypeStandard", resourceCulture);
            }
        }
    }
}

namespace Alrinor.Scanning.Data {
    /// <summary>
    /// Integer ids for activity types. None is 0 and the others run from 1000 to 1050 in steps of
    /// 10. These are const fields, so their values are copied into calling assemblies at compile
    /// time, and changing one means rebuilding every caller.
    /// </summary>
    public static class ActivityTypeId {
        public const int None = 0;
        public const int ScanRange = 1000;
        public const int ScanImage = 1010;
        public const int MeasureDistance = 1020;
        public const int ScanTarget = 1030;
        /// <summary>
        /// CalculateSetup takes 1040, between ScanTarget and ScanExtImage, so numeric order does
        /// not follow declaration meaning. Compare by exact value, not by range.
        /// </summary>
        public const int CalculateSetup = 1040;
        public const int ScanExtImage = 1050;
    }
    /// <summary>
    /// Contract for one binary RPC service. BinaryRpcServiceId and commandCode are both 16-bit. The
    /// request arrives as a BinaryReader and the response goes to a BinaryWriter, so an
    /// implementation reads arguments and writes results as raw binary in whatever order the two
    /// sides agree on.
    /// </summary>
    public interface IBinrayRpcDispatcher {
        void BinaryRpcDispatch(ushort commandCode, System.IO.BinaryReader dataStreamReader, System.IO.BinaryWriter dataStreamWriter);
        ushort BinaryRpcServiceId { get; }
    }
    /// <summary>
    /// A writable binary container for one result, identified by ResultId and tagged with a
    /// BinaryType. Data goes in through WriteBinaryData and is exposed as a list of slices. Commit
    /// and Rollback sit next to Dispose, so a holder chooses an outcome and also releases the
    /// object.
    /// </summary>
    public interface IBlob : System.IDisposable {
        void WriteBinaryData(Alrinor.Scanning.BinaryData binaryData);
        /// <summary>
        /// Returns List rather than a read-only view, so callers can reach a mutable collection of
        /// the slices.
        /// </summary>
        System.Collections.Generic.List<IBlobSlice> BlobSlices { get; }
        Alrinor.Scanning.BinaryType Type { get; }
        System.Guid ResultId { get; }
        void Commit();
        void Rollback();
    }
    /// <summary>
    /// One piece of a blob's storage. It carries its own Id plus the owning ResultId, an int
    /// DataIndex and Session, an open Stream and a path relative to some root. It offers both Close
    /// and Dispose.
    /// </summary>
    public interface IBlobSlice : System.IDisposable {
        System.Guid Id { get; }
        System.Guid ResultId { get; }
        int DataIndex { get; }
        int Session { get; }
        System.IO.Stream Stream { get; }
        void Close();
        /// <summary>
        /// The path is relative, so turning it into a full path needs the storage root, for example
        /// from GetStorageLocationRoot.
        /// </summary>
        string RelativeFilePath { get; }
    }
    /// <summary>
    /// Load and Save act on the serializer's own state and take no arguments. GetDataSet returns
    /// the DataSetScanning, and ProjectInfo describes the project being serialized.
    /// </summary>
    public interface IDataSetScanningSerializer {
        void Load();
        void Save();
        ProjectInfo ProjectInfo { get; }
        DataSetScanning GetDataSet();
    }
    /// <summary>
    /// Manages storage locations and a registry of ProjectInfo records. Attach and detach report
    /// success as bool and have matching events. Project infos are added, updated, removed, tested
    /// and searched by Guid or by predicate. DataChanged is raised from outside through
    /// EmitDataChanged, and disk info changes have their own event.
    /// </summary>
    public interface IFileSystemManager {
        string GetStorageLocationRoot(StorageLocation location);
        bool AttachLocation(StorageLocation location);
        /// <summary>
        /// deleteBinaries defaults to false. C# binds optional values at compile time from the
        /// static type, so a call made through a concrete class can get a different default from a
        /// call made through this interface.
        /// </summary>
        bool DetachLocation(StorageLocation location, bool deleteBinaries = false);
        System.Collections.Generic.List<StorageLocation> GetAttachedLocations();
        void InitDataPath(StorageLocation storageLocation, string path);
        DiskInfo GetDiskInfo(StorageLocation location);
        ProjectInfo GetProjectInfo(System.Guid projectId);
        event System.EventHandler<LocationEventArgs> LocationAttached;
        event System.EventHandler<LocationEventArgs> LocationDetached;
        System.Collections.Generic.List<ProjectInfo> LoadProjectInfos();
        void RemoveProjectInfo(System.Guid projectId);
        void AddProjectInfo(ProjectInfo projectInfo);
        void UpdateProjectInfo(ProjectInfo projectInfo);
        bool ContainsProjectInfo(System.Guid projectId);
        System.Collections.Generic.IEnumerable<System.Guid> GetProjectIds();
        bool IsLocationAvailable(StorageLocation location);
        /// <summary>
        /// Returns the ids of matching project infos, not the infos themselves. Fetch each one with
        /// GetProjectInfo.
        /// </summary>
        System.Collections.Generic.IEnumerable<System.Guid> FindProjectInfos(System.Func<ProjectInfo, bool> predicate);
        event System.EventHandler<DataChangedEvent> DataChanged;
        void EmitDataChanged(DataChangedEvent dataChangedEvent);
        event System.EventHandler<Alrinor.Scanning.Measurement.DiskInfoChangedEventArgs> DiskInfoChanged;
    }
    /// <summary>
    /// Blob slice that adds an LwpoType id and a 32-bit CRC value. IDisposable is already inherited
    /// through IBlobSlice.
    /// </summary>
    public interface ILwpoBlobSlice : IBlobSlice, System.IDisposable {
        LwpoType LwpoTypeId { get; }
        uint Crc32 { get; }
    }
    /// <summary>
    /// File-layout strategy for projects, addressed by data root and project name strings. The
    /// DeleteBinaries overloads narrow the scope from a whole root, to one project, to one station
    /// and setup, to one relative blob path. CreateBlob returns the IBlob for a result within a
    /// setup.
    /// </summary>
    public interface IProjectFormat {
        IBlob CreateBlob(Alrinor.Scanning.BinaryType type, string projectPath, Setup setup, Result result);
        string GetProjectPath(string dataRoot, string projectName);
        long GetProjectSize(string dataRoot, string projectName);
        void DeleteBinaries(string dataRoot);
        void DeleteBinaries(string dataRoot, string projectName);
        void DeleteBinaries(string dataRoot, string projectName, string stationName, string setupName);
        void DeleteBinaries(string dataRoot, string projectName, string relativeBlobPath);
        System.Collections.Generic.IEnumerable<string> ProjectNames(string dataRoot);
        ProjectInfo LoadProjectInfo(StorageLocation location, string dataRoot, string projectName);
        ProjectMetaData LoadMetaData(StorageLocation location, string dataRoot, string projectName);
        /// <summary>
        /// version defaults to null. As with any interface default, the value a caller gets depends
        /// on the static type it calls through.
        /// </summary>
        void SaveMetadata(string dataRoot, ProjectMetaData data, System.Version version = null);
        /// <summary>
        /// Takes line count, points per line and number of returns, all as int. The estimate is a
        /// long, so large products are not held in an int result.
        /// </summary>
        long EstimateScanSize(int numOfLines, int numOfPoints, int numRet);
        /// <summary>
        /// Reports through two Progress objects, an overall one and a sub-progress, and can be
        /// stopped with the CancellationToken. The bool result reports whether the clone succeeded.
        /// </summary>
        bool CloneProject(string dataRootSource, string projectNameSource, string dataRootDest, string projectNameDest, bool cleanDestination, Alrinor.Scanning.Progress progress, Alrinor.Scanning.Progress subProgress, System.Threading.CancellationToken cancellationToken);
    }
    /// <summary>
    /// Range blob slice that adds a 16-bit Pass number to the base slice data.
    /// </summary>
    public interface IRangeBlobSlice : IBlobSlice, System.IDisposable {
        short Pass { get; }
    }
    /// <summary>
    /// Full scan store contract on top of IScanStoreTransactionBase. SetProjectFormat supplies the
    /// IProjectFormat that builds blobs and project folders. Location, disk and project-info
    /// members echo those of IFileSystemManager. Results are prepared, written and finalized
    /// through PrepareTaskResult, WriteBinaryData and FinalizeResult. Import and clone operations
    /// report progress, take a CancellationToken and return bool.
    /// </summary>
    public interface IScanStoreImpl : IScanStoreTransactionBase, System.IDisposable {
        System.Diagnostics.TraceSource Tracer { get; }
        ProjectInfo GetProjectInfo(System.Guid projectId);
        /// <summary>
        /// loadProjects defaults to true, so a call that leaves it out also loads the projects
        /// found under the path.
        /// </summary>
        void InitDataPath(StorageLocation storageLocation, string path, bool loadProjects = true);
        string GetStorageLocationRoot(StorageLocation location);
        void SetProjectFormat(IProjectFormat projectFormat);
        System.Collections.Generic.List<ProjectInfo> LoadProjectInfos();
        void DeleteProjects(StorageLocation loc);
        /// <summary>
        /// Checks space for the listed activities within the given project and returns the answer
        /// as bool instead of throwing.
        /// </summary>
        bool HasSufficientDiskSpace(System.Guid projectId, Activity[] activities);
        string PrepareTaskResult(Result result, Alrinor.Scanning.BinaryType[] blobTypes);
        bool AttachLocation(StorageLocation loc);
        /// <summary>
        /// Unlike IFileSystemManager.DetachLocation, this overload has no deleteBinaries parameter.
        /// </summary>
        bool DetachLocation(StorageLocation loc);
        /// <summary>
        /// The two overloads check availability by location or by the project's id, and signal
        /// failure with an exception instead of a bool.
        /// </summary>
        void ThrowIfProjectLocationIsNotAvailable(StorageLocation location);
        void ThrowIfProjectLocationIsNotAvailable(System.Guid projectId);
        bool CloneProject(ProjectInfo projectInfo, StorageLocation destination, bool cleanDestination, Alrinor.Scanning.Progress progress, Alrinor.Scanning.Progress subProgress, System.Threading.CancellationToken cancellationToken);
        void SubmitChanges();
        System.Collections.Generic.List<StorageLocation> GetAttachedLocations();
        string[] GetAllFilenames();
        System.IO.Stream GetFileStream(string filePath);
        void FormatPartition(StorageLocation location, Alrinor.Scanning.Progress progress);
        void WriteBinaryData(Alrinor.Scanning.BinaryData binaryData);
        void FinalizeResult(Result result);
        /// <summary>
        /// The three import methods take another IScanStore as their source: a whole project into a
        /// destination location, a single result, or a sequence of results.
        /// </summary>
        bool ImportProject(System.Guid projectId, IScanStore sourceScanStore, StorageLocation destLocation, bool cleanDestination, Alrinor.Scanning.Progress progress, System.Threading.CancellationToken cancellationToken);
        bool ImportResult(IScanStore sourceScanStore, Result sourceResult, Alrinor.Scanning.Progress progress, System.Threading.CancellationToken cancellationToken);
        bool ImportResults(IScanStore sourceScanStore, System.Collections.Generic.IEnumerable<Result> sourceResults, Alrinor.Scanning.Progress progress, System.Threading.CancellationToken cancellationToken);
        DiskInfo GetDiskInfo(StorageLocation location);
        event System.EventHandler<Alrinor.Scanning.Measurement.DiskInfoChangedEventArgs> DiskInfoChanged;
    }
    /// <summary>
    /// Transaction-scoped view with its own Guid Id, layered on IScanStoreTransactionBase, offering
    /// traverse setup loading, location availability checks and predicate-based project existence
    /// checks.
    /// </summary>
    public interface IScanStoreTransaction : IScanStoreTransactionBase, System.IDisposable {
        System.Guid Id { get; }
        TraverseSetup LoadTraverseSetup(System.Guid projectId, System.Guid setupId);
        bool IsLocationAvailable(StorageLocation location);
        /// <summary>
        /// Tests ProjectInfo records with the predicate and returns only whether a match exists.
        /// Use IFileSystemManager.FindProjectInfos to get the matching ids.
        /// </summary>
        bool ExistProject(System.Func<ProjectInfo, bool> predicate);
    }
}
