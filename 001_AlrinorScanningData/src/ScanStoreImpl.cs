/*
 * Stores scan projects and their binary result data on disk, routing almost every project read and
 * write through one active ScanStoreTransaction tied to a single project id. Calling any
 * project-scoped method with a different id commits and disposes the open transaction and opens a
 * new one, so working across two projects in turn causes a commit on every switch. Measurement
 * results follow a fixed order: PrepareTaskResult creates and registers the blob files,
 * WriteBinaryData streams packets into them, and FinalizeResult commits or rolls them back and
 * records them in the transaction. Import and clone methods copy project records and then blob
 * files through WriteStreamToFile, which reports progress and stops on cancellation. Storage
 * locations, disk information and the project list are taken from the injected file-system
 * manager.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Alrinor.Scanning.Measurement;
namespace Alrinor.Scanning.Data
{
    /// <summary>
    /// Holds two pieces of mutable state shared by all calls: the current transaction with its
    /// project id, and the maps of open scan-blob handles and in-progress result blobs. Nothing
    /// here locks, so calls are expected to arrive one at a time.
    /// </summary>
    public class ScanStoreImpl : IScanStoreImpl, IScanStoreTransactionBase, IDisposable
    {
        /// <summary>
        /// The listeners and switch level for the source named SCANSTORE are read from the
        /// application configuration by TraceSource, so whether these messages show up is decided
        /// there.
        /// </summary>
        public TraceSource Tracer { get; private set; }

        /// <summary>
        /// Every storage-location, disk-information and project-list query is delegated to this
        /// manager; it is the only source of ProjectInfo used here.
        /// </summary>
        private readonly IFileSystemManager fileSystemManager;
        private readonly bool runsOnTcu;

        /// <summary>
        /// Starts out null while transactionProjectId starts out as Guid.Empty. Because of that
        /// pair, GetTransaction(Guid.Empty) returns null until a transaction for a real project has
        /// been opened, and it does so again after FormatPartition resets both fields.
        /// </summary>
        private ScanStoreTransaction transaction;

        /// <summary>Id des Projekts, über das die laufende Transaktion läuft</summary>
        private Guid transactionProjectId;
        /// <summary>Event das auftritt wenn sich der freie Speicherplatz ändert</summary>
        public event EventHandler<DiskInfoChangedEventArgs> DiskInfoChanged;

        /// <summary>
        /// Reads project metadata straight from the file-system manager without touching the
        /// transaction. Several callers treat a null return as "project unknown".
        /// </summary>
        public ProjectInfo GetProjectInfo(Guid projectId)
        {
            return fileSystemManager.GetProjectInfo(projectId);
        }

        /// <summary>
        /// Reuses the open transaction when the id matches. Otherwise it commits and disposes the
        /// old one and opens a fresh transaction for the new id, so pending writes of the previous
        /// project are saved as a side effect of the switch. Example: LoadSetup(A, …) and then
        /// LoadPoint(B, …) commits A's transaction before B's is created.
        /// </summary>
        private ScanStoreTransaction GetTransaction(Guid projectId)
        {
            // Matches the initial state as well: with transactionProjectId still Guid.Empty and
            // transaction null, a request for Guid.Empty returns null, which is what the null
            // checks in the callers handle.
            if (transactionProjectId == projectId) { return transaction; } // reuse current transaction

            // commit current transaction
            if (transaction != null)
            {
                // The old transaction must be committed before it is disposed, or writes that were
                // not yet committed for the previous project would be lost when it is replaced.
                transaction.Commit();
                transaction.Dispose();
            }

            // create new transaction
            transaction = new ScanStoreTransaction(fileSystemManager);
            // From here on, any call with this id reuses the new transaction until a different id
            // arrives.
            transactionProjectId = projectId;

            return transaction;
        }

        /// <summary>
        /// Maps handles returned by OpenScanBlob to decoder caches. An entry lives until
        /// CloseScanBlob disposes and removes it.
        /// </summary>
        private Dictionary<Guid, ScanBlobDecoderCache> scanStoreDecoderCaches = new Dictionary<Guid, ScanBlobDecoderCache>();

        /// <summary>
        /// Result id to the blob files opened by PrepareTaskResult. An entry here means a
        /// measurement for that result is running, and FinalizeResult removes it again. A second
        /// PrepareTaskResult for the same id is refused while the entry exists.
        /// </summary>
        private readonly Dictionary<Guid, ResultBlobs> resultToActiveBlobsMap = new Dictionary<Guid, ResultBlobs>();

        /// <summary>
        /// Constructor with file system location
        /// </summary>
        /// <param name="fileSystemManager"></param>
        public ScanStoreImpl(IFileSystemManager fileSystemManager)
        {
            Tracer = new TraceSource("SCANSTORE");
            this.fileSystemManager = fileSystemManager;
            // Re-raises the manager's disk-space notifications through OnDiskInfoChanged so that
            // subscribers receive this store as the sender.
            this.fileSystemManager.DiskInfoChanged += (o, e) => OnDiskInfoChanged(e);

            runsOnTcu = EnvironmentHelper.RunsOnScanner;
        }

        ~ScanStoreImpl()
        {

        }

        #region IScanStore Members

        /// <summary>
        /// Specifies the path to the specified storage location
        /// </summary>
        /// <param name="storageLocation"></param>
        /// <param name="path"></param>
        /// <param name="loadProjects"></param>
        public void InitDataPath(StorageLocation storageLocation, string path, bool loadProjects = true)
        {
            // Only sets the path on the file-system manager; the loadProjects argument is not used
            // in this method.
            Tracer.TraceInformation("The path for storage location {0} is set to {1}", storageLocation, path);
            this.fileSystemManager.InitDataPath(storageLocation, path);
        }

        public string GetStorageLocationRoot(StorageLocation location)
        {
            return fileSystemManager.GetStorageLocationRoot(location);
        }

        public DiskInfo GetDiskInfo(StorageLocation location)
        {
            return fileSystemManager.GetDiskInfo(location);
        }

        public void SetProjectFormat(IProjectFormat projectFormat)
        {

        }

        /// <summary>
        /// Commits the open transaction and returns its result. Without an open transaction it logs
        /// a warning and returns false; it never creates one.
        /// </summary>
        public bool Commit()
        {
            if (transaction != null)
            {
                return transaction.Commit();
            }

            Tracer.TraceEvent(TraceEventType.Warning, 0, "Tried to commit nonexistent transaction");
            return false;
        }

        /// <summary>
        /// Mirrors Commit: rolls back the open transaction, or warns and returns false when none
        /// exists.
        /// </summary>
        public bool Rollback()
        {
            if (transaction != null)
            {
                return transaction.Rollback();
            }

            Tracer.TraceEvent(TraceEventType.Warning, 0, "Tried to rollback nonexistent transaction");
            return false;
        }

        /// <summary>
        /// Like the other project-scoped loaders below, this may commit the transaction of another
        /// project first, because it goes through GetTransaction.
        /// </summary>
        public Project LoadProject(Guid projectId)
        {
            var tx = GetTransaction(projectId);
            return tx.LoadProject(projectId);
        }
        public ProjectInfo LoadProjectInfo(Guid projectId)
        {
            return GetProjectInfo(projectId);
        }

        public List<ProjectInfo> LoadProjectInfos()
        {
            return fileSystemManager.LoadProjectInfos();
        }

        public Setup LoadSetup(Guid projectId, Guid setupId)
        {
            var tx = GetTransaction(projectId);
            return tx.LoadSetup(projectId, setupId);
        }

        public Backsight[] GetBacksights(Guid projectId, Guid setupId)
        {
            var tx = GetTransaction(projectId);
            return tx.GetBacksights(projectId, setupId);
        }

        public Point LoadPoint(Guid projectId, Guid pointId)
        {
            var tx = GetTransaction(projectId);
            return tx.LoadPoint(projectId, pointId);
        }

        public Traverse LoadTraverse(Guid projectId, Guid traverseId)
        {
            var tx = GetTransaction(projectId);
            return tx.LoadTraverse(projectId, traverseId);
        }

        public IEnumerable<UserIntensityMap> LoadUserIntensityMaps(Guid projectId)
        {
            var tx = GetTransaction(projectId);
            return tx.LoadUserIntensityMaps(projectId);
        }

        /// <summary>
        /// Forwards paging arguments unchanged; range checking for startIndex and count happens in
        /// the transaction, if anywhere.
        /// </summary>
        public IEnumerable<Point> LoadPoints(Guid projectId, int startIndex, int count)
        {
            var tx = GetTransaction(projectId);
            return tx.LoadPoints(projectId, startIndex, count);
        }

        /// <summary>
        /// Materialises the transaction's sequence into an array so the caller gets a snapshot, not
        /// a lazily evaluated query.
        /// </summary>
        public Result[] LoadResults(Guid projectId, Guid setupId, bool writable = false)
        {
            var tx = GetTransaction(projectId);
            return tx.LoadResults(projectId, setupId, writable).ToArray();
        }

        public Tag[] LoadTags(Guid projectId)
        {
            var tx = GetTransaction(projectId);
            return tx.LoadTags(projectId).ToArray();
        }

        public Result LoadResult(Guid projectId, Guid resultId, bool writeable = false)
        {
            var tx = GetTransaction(projectId);
            return tx.LoadResult(projectId, resultId, writeable);
        }

        public Tag LoadTag(Guid projectId, Guid tagId)
        {
            var tx = GetTransaction(projectId);
            return tx.LoadTag(projectId, tagId);
        }

        public Thumbnail LoadThumbnail(Guid projectId, Guid thumbnailId)
        {
            var tx = GetTransaction(projectId);
            return tx.LoadThumbnail(projectId, thumbnailId);
        }

        public Thumbnail[] LoadThumbnails(Guid projectId)
        {
            var tx = GetTransaction(projectId);
            return tx.LoadThumbnails(projectId);
        }

        public Activity LoadActivity(Guid projectId, Guid activityId)
        {
            var tx = GetTransaction(projectId);
            return tx.LoadActivity(projectId, activityId);
        }

        public IEnumerable<Link> LoadLinks(Guid projectId)
        {
            var tx = GetTransaction(projectId);
            return tx.LoadLinks(projectId);
        }

        public Link LoadLink(Guid projectId, Guid fromSetupId, Guid toSetupId)
        {
            var tx = GetTransaction(projectId);
            return tx.LoadLink(projectId, fromSetupId, toSetupId);
        }
        public Bundle LoadBundle(Guid projectId, Guid bundleId)
        {
            var tx = GetTransaction(projectId);
            return tx.LoadBundle(projectId, bundleId);
        }

        public IEnumerable<Bundle> LoadBundles(Guid projectId)
        {
            var tx = GetTransaction(projectId);
            return tx.LoadBundles(projectId);
        }

        public SetupPose LoadSetupPose(Guid projectId, Guid setupId)
        {
            var tx = GetTransaction(projectId);
            return tx.LoadSetupPose(projectId, setupId);
        }
         
        // creates a Tag
        public void InsertOrUpdate(Tag tag)
        {
            // Tag, thumbnail and similar upserts here only stage the change in the open
            // transaction; it is saved by an explicit Commit, by SubmitChanges, or by the next
            // switch to another project.
            var tx = GetTransaction(tag.ProjectId);
            tx.InsertOrUpdate(tag);
        }

        public void InsertOrUpdate(Thumbnail thumbnail)
        {
            var tx = GetTransaction(thumbnail.ProjectId);
            tx.InsertOrUpdate(thumbnail);
        }

        /// <summary>
        /// An ArgumentException from the transaction is logged as a warning and swallowed, so the
        /// caller gets no signal that the link was not stored. The bundle and setup-pose upserts
        /// below behave the same way.
        /// </summary>
        public void InsertOrUpdate(Guid projectId, Link link)
        {
            var tx = GetTransaction(projectId);
            try
            {
                tx.InsertOrUpdate(projectId, link);
            }
            catch (ArgumentException ex)
            {
                Tracer.TraceEvent(TraceEventType.Warning, 0, "Could not update link: {0}", ex.Message);
            }
        }

        public void InsertOrUpdate(Bundle bundle)
        {
            var tx = GetTransaction(bundle.ProjectId);
            try
            {
                tx.InsertOrUpdate(bundle);
            }
            catch (ArgumentException ex)
            {
                Tracer.TraceEvent(TraceEventType.Warning, 0, "Could not update bundle: {0}", ex.Message);
            }
        }

        public void InsertOrUpdate(Guid projectId, SetupPose setupPose)
        {
            var tx = GetTransaction(projectId);
            try
            {
                tx.InsertOrUpdate(projectId, setupPose);
            }
            catch (ArgumentException ex)
            {
                Tracer.TraceEvent(TraceEventType.Warning, 0, "Could not update setup pose: {0}", ex.Message);
            }
        }

        /// <summary>
        /// The null check covers a Guid.Empty project id on a store with no open transaction; in
        /// that case the blob is silently not written.
        /// </summary>
        public void InsertTagBlob(Tag tag)
        {
            var tx = GetTransaction(tag.ProjectId);
            if (tx == null) return;
            tx.InsertTagBlob(tag);
        }

        public void InsertThumbnailBlob(Thumbnail thumbnail)
        {
            var tx = GetTransaction(thumbnail.ProjectId);
            if (tx == null) return;
            tx.InsertThumbnailBlob(thumbnail);
        }

        public EnvironmentalCorrection LoadEnvironmentalCorrection(Guid projectId)
        {
            var tx = GetTransaction(projectId);
            return tx.LoadEnvironmentalCorrection(projectId);
        }
        
        /// <summary>
        /// Lists every file under the internal storage root recursively and strips the root plus
        /// one separator character. Example: root "D:\store" and file "D:\store\P1\a.bin" give
        /// "P1\a.bin".
        /// </summary>
        public string[] GetAllFilenames()
        {
            var root = GetStorageLocationRoot(StorageLocation.Internal);
            return Directory.GetFiles(root, "*.*", SearchOption.AllDirectories).
                Select(x => x.Substring(root.Length + 1)).ToArray();
        }

        /// <summary>
        /// Opens a file for reading by a path relative to the internal root. It returns null when
        /// the path resolves outside that root, when the file does not exist, or when opening
        /// throws, and logs only the last case.
        /// </summary>
        public Stream GetFileStream(string filePath)
        {
            var root = GetStorageLocationRoot(StorageLocation.Internal);
            // Resolves ".." and absolute paths before anything is opened, so a relative path
            // cannot reach files outside the internal root.
            var fullPath = GetPathInsideRoot(root, filePath);
            if (fullPath == null) return null;
            var info = new FileInfo(fullPath);
            if (!info.Exists) return null;

            try
            {
                // FileShare.ReadWrite lets other handles keep writing to the file while this
                // read-only stream is open; the caller owns and must dispose the stream.
                return new FileStream(info.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }
            catch (Exception e)
            {
                Tracer.TraceEvent(TraceEventType.Error, 0,
                    "Error at GetFileStream. Exception Info: {0}", e.Message);
            }
            return null;
        }

        /// <summary>
        /// Returns the normalised absolute path when it lies strictly below root, otherwise null.
        /// Example: root "C:\data" with "p\a.bin" gives "C:\data\p\a.bin", while "..\x" gives
        /// "C:\x" and is rejected.
        /// </summary>
        private static string GetPathInsideRoot(string root, string relativePath)
        {
            // A null or empty root is treated as the current working directory.
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(root) ? "." : root);
            // If relativePath is itself rooted, Path.Combine returns it unchanged, and the prefix
            // test below decides whether it is still accepted.
            var fullPath = Path.GetFullPath(Path.Combine(basePath, relativePath));
            // Adding the separator stops a sibling folder with a longer name from passing the
            // check; for example "C:\data2\f" must not count as being inside "C:\data".
            var prefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? basePath
                : basePath + Path.DirectorySeparatorChar;
            // The comparison ignores case, in line with Windows file-system semantics.
            return fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? fullPath : null;
        }

        /// <summary>
        /// Returns all Binary Slices of a project
        /// </summary>
        /// <param name="projectId"></param>
        /// <returns>All BinarySliceData. Null if the Project is not in the database.</returns>
        public BlobSliceData[] GetBlobSlices(Guid projectId)
        {
            // Returns null only when GetTransaction yields no transaction, which happens for
            // Guid.Empty on a fresh store. What an unknown project returns is up to the
            // transaction.
            var tx = GetTransaction(projectId);
            if (tx == null) return null;
            return tx.GetBlobSlices(projectId);
        }

        /// <summary>
        /// Reads one block of a blob for chunked transfer. The result starts as an empty BlobData
        /// (null buffer, length 0), and that empty value is returned whenever nothing can be read.
        /// </summary>
        public BlobData GetBlobData(Guid projectId, Guid blobId, int offset, int blockSize)
        {
            var data = new BlobData(null, 0);

            // Loading the project goes through GetTransaction, so this read can also commit the
            // transaction of a previously used project.
            var project = LoadProject(projectId);
            if (project == null)
            {
                // hack for client test (AppTransferFile test)
                var padding = 10 * 1024 * 1024 - offset;
                // When the project is not found, the block is clipped so offset plus block size
                // never passes 10 MiB (10,485,760 bytes). Example: offset 10,485,000 and blockSize
                // 4096 give padding 760, so only 760 bytes are produced.
                if (padding < blockSize) blockSize = padding;

                // Only two fixed blob ids produce synthetic content when the project is missing;
                // any other id only logs a warning and returns the empty data.
                if (blobId == new Guid("E82D011B-A41C-4414-A866-F9BC6412EE2B"))
                {
                    var result = new byte[blockSize];
                    for (var i = 0; i < blockSize; i++)
                    {
                        // Each byte is the low 8 bits of its absolute position, so the content
                        // does not depend on how the blob is split into blocks. Example: offset
                        // 300 and i = 0 give (byte)300 = 44.
                        result[i] = (byte)(offset + i);
                    }
                    data = new BlobData(result, blockSize);
                    Tracer.TraceInformation("GetBlobData: TestBlob1 {0} {1} => {2}", offset, blockSize, data.Length);
                }
                else if (blobId == new Guid("3F822DE7-275A-47F4-A932-CC5773C6D06B"))
                {
                    var result = new byte[blockSize];
                    for (var i = 0; i < blockSize; i++)
                    {
                        result[i] = (byte)0xBF;
                    }
                    data = new BlobData(result, blockSize);
                    Tracer.TraceInformation("GetBlobData: TestBlob2 {0} {1} => {2}", offset, blockSize, data.Length);
                }
                else
                {
                    Tracer.TraceEvent(TraceEventType.Warning, 0,
                        "GetBlobData: project {0} not found", projectId);
                }
            }
            else // normal project
            {
                // The stream is opened read-only and the using block disposes it on every path,
                // including the early return when the stream is null.
                using (var stream = GetBlobSliceStream(projectId, blobId, true))
                {
                    if (stream == null)
                    {
                        return data;
                    }
                    var buffer = new byte[blockSize];
                    // Seeking to offset lets the caller fetch arbitrary blocks. A seek past the
                    // end makes the following Read return 0, which gives a BlobData of length 0.
                    stream.Seek(offset, SeekOrigin.Begin);
                    // A single Read may return fewer bytes than blockSize even before the end of
                    // the file, so the actual count is stored in BlobData and not the requested
                    // size.
                    var length = stream.Read(buffer, 0, blockSize);
                    data = new BlobData(buffer, length);
                }

                Tracer.TraceInformation("GetBlobData: {0} {1} {2} {3} => {4}",
                    projectId, blobId, offset, blockSize, data.Length);
            }

            return data;
        }

        public Stream GetBlobSliceStream(Guid projectId, Guid blobSliceId, bool readOnly)
        {
            var tx = GetTransaction(projectId);
            if (tx == null) return null;
            return tx.GetBlobSliceStream(projectId, blobSliceId, readOnly);
        }

        /// <summary>
        ///  Method to open a binary file for efficient reading of the result.
        /// </summary>
        /// <param name="projectId">Id of the project the list belongs to.</param>
        /// <param name="resultId">Id of the result</param>
        /// <returns>Stream with results line data</returns>
        public Guid OpenScanBlob(Guid projectId, Guid resultId)
        {
            // Each call creates a fresh random handle, so opening the same result twice gives two
            // independent decoder caches that must each be closed.
            var blobHandle = Guid.NewGuid();
            if (!scanStoreDecoderCaches.ContainsKey(blobHandle))
            {
                scanStoreDecoderCaches.Add(blobHandle, new ScanBlobDecoderCache());
            }

            // The cache built for the result replaces the placeholder added just above; the
            // handle's entry remains until CloseScanBlob.
            scanStoreDecoderCaches[blobHandle]= CreateScanBlobCache(projectId, resultId);

            return blobHandle;
        }

        /// <summary>
        /// Returns null for an unknown or already closed handle, or when no slice decoder in the
        /// cache covers lineNumber. Otherwise the decoder for that slice supplies the line's
        /// stream.
        /// </summary>
        public Stream GetLineStream(Guid blobHandle, int lineNumber)
        {
            if (!scanStoreDecoderCaches.ContainsKey(blobHandle)) return null;

            var blobSliceDecoder = (scanStoreDecoderCaches[blobHandle]).FindBlobSliceDecoder(lineNumber);

            if (blobSliceDecoder == null) return null;

            return blobSliceDecoder.GetLineStream(lineNumber);
        }

        /// <summary>
        /// Closing an unknown handle is a no-op. Otherwise the cache is disposed before its entry
        /// is removed, so its decoders are released exactly once.
        /// </summary>
        public void CloseScanBlob(Guid blobHandle)
        {
            if (!scanStoreDecoderCaches.ContainsKey(blobHandle)) return;

            scanStoreDecoderCaches[blobHandle].Dispose();
            scanStoreDecoderCaches.Remove(blobHandle);

        }

        /// <summary>
        /// The defaults dataIndex -1 and pass 0 are passed through unchanged; their meaning is
        /// defined by the transaction's CreateScanBlobCache.
        /// </summary>
        public ScanBlobDecoderCache CreateScanBlobCache(Guid projectId, Guid resultId, int dataIndex = -1, short pass = 0)
        {
            var tx = GetTransaction(projectId);
            return tx.CreateScanBlobCache(projectId, resultId, dataIndex, pass);
        }
        #endregion

        /// <summary>
        /// Deletes all projects at the specified location, including sub-directory
        /// </summary>
        /// <param name="location">Storage location (internal, or USB/SD/eSATA in scanner)</param>
        /// <exception cref="InvalidOperationException">
        /// thrown by Windows if path does not exist or can not be accessed
        /// </exception>
        public void DeleteProjects(StorageLocation location)
        {
            // Close the current project before deleting all projects
            GetTransaction(Guid.Empty);   

            // The true flag empties the location while detaching, and the project list is reloaded
            // afterwards so that removed projects disappear from it.
            fileSystemManager.DetachLocation(location, true);
            fileSystemManager.LoadProjectInfos();
        }

        /// <summary>
        /// Formats the USB device.
        /// </summary>
        public void FormatPartition(StorageLocation location, Progress progress)
        {
            // On the scanner the location is detached without clearing its content, because the
            // drive is formatted next. In the simulator the flag empties the folder.
            fileSystemManager.DetachLocation(location, !EnvironmentHelper.RunsOnScanner); // the simulator formats nothing: empty the location's folder

            var volumeName = GetStorageLocationRoot(location);
            // The drive letter is the first character of the location's root path, so the root is
            // expected to start with a drive letter such as "E:\".
            var driveLetter = volumeName[0];

            // On the scanner the real NTFS formatter runs with the volume label "UserData";
            // elsewhere a simulated formatter with the same label takes its place. Both expose the
            // same progress interface.
            var formatter = EnvironmentHelper.RunsOnScanner 
                ? (IDriveFormatter)DriveFormatter.Create(driveLetter, "UserData", "NTFS", false, false, null)
                : new DriveFormatterSim(driveLetter, "UserData");

            progress.ResetProgress(formatter.TotalProgress);
            progress.SetControlFlags(Progress.ControlFlags.None);
            // Each progress event updates the task progress while holding a lock on the progress
            // object, so these updates are serialised with other code that locks the same object.
            formatter.ProgressChanged += (_, e) => { lock (progress) progress.SetTaskProgress(e.TaskProgress); };
            formatter.Run();

            // Re-attaches the freshly formatted location so the file-system manager sees it again.
            AttachLocation(location);
            // The old transaction is dropped without being committed or disposed, and both fields
            // return to their initial state. The next project access therefore opens a new
            // transaction.
            transaction = null; // needs to reload project info
            transactionProjectId = Guid.Empty;
        }

        /// <summary>
        /// Deletes the project
        /// </summary>
        /// <param name="projectId">Project Id</param>
        /// <param name="deleteUnusedCoordinates">Delete coordinates unused coordinates (in the same tx)</param>
        /// <exception cref="FirmwareCommunicationException">An I/O error occured during delete</exception>
        public void DeleteProject(Guid projectId, bool deleteUnusedCoordinates)
        {
            // An unknown id is only logged and the method returns without error, so deleting the
            // same project twice is harmless.
            var projectinfo = GetProjectInfo(projectId);
            if (projectinfo == null)
            {
                Tracer.TraceEvent(TraceEventType.Warning, 0, "Invalid id for removing project ({0})", projectId);
                return;
            }
            Tracer.TraceInformation("Delete Project ({0})", projectinfo.Name);
            // Opening the transaction for the project first commits any pending changes of another
            // project. The delete is then committed at once, and finally the project is removed
            // from the manager's list.
            var tx = GetTransaction(projectId);
            tx.DeleteProject(projectId, true);
            tx.Commit();
            fileSystemManager.RemoveProjectInfo(projectId);
        }

        /// <summary>
        /// Setup and result deletions are committed at once and then refresh the cached project
        /// size from the files on disk. This relies on GetProjectInfo returning a non-null entry
        /// after the commit.
        /// </summary>
        public void DeleteSetup(Guid projectId, Guid setupId, bool deleteUnusedCoordinates)
        {
            var tx = GetTransaction(projectId);
            if (tx == null) return;
            tx.DeleteSetup(projectId, setupId, deleteUnusedCoordinates);
            tx.Commit();
            var info = GetProjectInfo(projectId);
            info.Size = GetProjectSize(info);
        }

        /// <summary>
        /// Point, traverse, intensity-map, tag, thumbnail, link, bundle and setup-pose deletions
        /// are only staged; they are saved with the next commit or project switch.
        /// </summary>
        public void DeletePoint(Point point, bool deleteUnusedCoordinates)
        {
            var tx = GetTransaction(point.ProjectId);
            if (tx == null) return;
            tx.DeletePoint(point, deleteUnusedCoordinates);
        }

        public void DeleteResult(Guid projectId, Guid resultId, bool deleteUnusedCoordinates)
        {
            var tx = GetTransaction(projectId);
            if (tx == null) return;
            tx.DeleteResult(projectId, resultId, deleteUnusedCoordinates);
            tx.Commit();
            var info = GetProjectInfo(projectId);
            info.Size = GetProjectSize(info);
        }

        public void DeleteTraverse(Guid projectId, Guid traverseId)
        {
            var tx = GetTransaction(projectId);
            if (tx == null) return;
            tx.DeleteTraverse(projectId, traverseId);
        }

        public void DeleteUserIntensityMap(Guid projectId, Guid userIntensityMapId)
        {
            var tx = GetTransaction(projectId);
            if (tx == null) return;
            tx.DeleteUserIntensityMap(projectId, userIntensityMapId);
        }

        public void DeleteTag(Guid projectId, Guid tagId)
        {
            var tx = GetTransaction(projectId);
            if (tx == null) return;
            tx.DeleteTag(projectId, tagId);
        }

        public void DeleteThumbnail(Guid projectId, Guid thumbnailId)
        {
            var tx = GetTransaction(projectId);
            if (tx == null) return;
            tx.DeleteThumbnail(projectId, thumbnailId);
        }

        public void DeleteLink(Guid projectId, Guid fromSetupId, Guid toSetupId)
        {
            var tx = GetTransaction(projectId);
            tx.DeleteLink(projectId, fromSetupId, toSetupId);
        }

        public void DeleteBundle(Guid projectId, Guid bundleId)
        {
            var tx = GetTransaction(projectId);
            tx.DeleteBundle(projectId, bundleId);
        }

        public void DeleteSetupPose(Guid projectId, Guid setupId)
        {
            var tx = GetTransaction(projectId);
            tx.DeleteSetupPose(projectId, setupId);
        }

        /// <summary>
        /// Kann man den Scan noch durchführen ohne Gefahr zu laufen dass der freie Speicherplatz
        /// während des Scans aufgebraucht wird?
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="activities">Verbleibende Aktivitäten im Projekt</param>
        /// <returns></returns>
        public bool HasSufficientDiskSpace(Guid projectId, Activity[] activities)
        {
            // A null activity list counts as needing no space; an unknown project, however,
            // throws.
            if (activities == null) return true;

            var info = GetProjectInfo(projectId);
            if (info == null) throw new InvalidDataException("Invalid project");

            // Sums estimated bytes for each remaining activity. Activity types not listed below
            // add nothing to the estimate.
            long bytesRequired = 0;
            foreach (var activity in activities)
            {
                if (activity is RangeScan) // estimate size
                {
                    var scan = (RangeScan)activity;
                    // A range scan is estimated from its azimuth and elevation point counts, with
                    // 1 passed as the third estimate argument.
                    bytesRequired += P20ProjectFormat.EstimateScanSize(scan.NumAz, scan.NumEl, 1);
                }
                else if (activity is TargetScan) // estimate size
                {
                    // A target scan is estimated as twice a fixed 200 by 200 grid scan.
                    bytesRequired += 2 * P20ProjectFormat.EstimateScanSize(200, 200, 1);
                }
                else if (activity is ImageScan)
                {
                    var scan = (ImageScan)activity;
                    // The image count scales with the window area. Example: a window of 7.402 by
                    // 2.0 degrees has an area of about 14.804, which gives 260 pictures, and half
                    // that area gives 130. The cast truncates, so 129.9 becomes 129.
                    var area = scan.Window.DeltaAz * scan.Window.DeltaEl;
                    var fullArea = 14.804406601634037;	// Unverzerrer FOV eines Bildes, Az x El in Grad
                    var numberOfPictures = (int)(260.0 * area / fullArea);

                    // sizes from server side image
                    const int compressedSize = 250 * 1024;
                    // Uncompressed images are counted as one byte per pixel plus 1024 bytes; for
                    // example 1000 by 1000 pixels give 1,001,024 bytes. Compressed images are
                    // counted as 256,000 bytes each.
                    var size = scan.PictureWidth * scan.PictureHeight + 1024;
                    var bytesPerBlob = scan.CompressImage ? compressedSize : size;

                    // The multiplication is done in long, so a large picture count times blob size
                    // cannot overflow int.
                    bytesRequired += (long)numberOfPictures * bytesPerBlob;
                }
            }

            // The drive needs 10 percent more free space than the estimate. Example: 1,000,000
            // estimated bytes need at least 1,100,000 free bytes, and an unavailable drive always
            // fails the check.
            var diskInfo = GetDiskInfo(info.Location);
            if (!diskInfo.Available) return false;
            else if (diskInfo.BytesFree < bytesRequired * 1.1) return false;

            return true;
        }

        /// <summary>
        /// Inserts a new project into the database
        /// This also changes the projectId, which allows to create "copies" of a project
        /// </summary>
        /// <param name="project"></param>
        public void InsertOrUpdate(Project project)
        {
            // Projects are committed immediately, so ProjectInfo lookups made right after this
            // call can find the project.
            var tx = GetTransaction(project.Id);
            tx.InsertOrUpdate(project);
            tx.Commit();
        }

        /// <summary>
        /// Traverse, setup, point, activity-group and result upserts below only stage their
        /// changes. The ones with a null check skip the write for a Guid.Empty project id on a
        /// fresh store.
        /// </summary>
        public void InsertOrUpdate(Traverse traverse)
        {
            var tx = GetTransaction(traverse.ProjectId);
            tx.InsertOrUpdate(traverse);
        }

        public void InsertOrUpdate(Guid projectId, UserIntensityMap userIntensityMap)
        {
            var tx = GetTransaction(projectId);
            if (tx == null) return;
            tx.InsertOrUpdate(projectId, userIntensityMap);
        }

        /// <summary>
        /// Insert or Update the Environmental Correction according to the ProjectId
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="environmentalCorrection"></param>
        public void InsertOrUpdate(Guid projectId, EnvironmentalCorrection environmentalCorrection)
        {
            var tx = GetTransaction(projectId);
            if (tx == null) return;
            tx.InsertOrUpdate(projectId, environmentalCorrection);
        }

        /// <summary>
        /// Creates a Setup
        /// </summary>
        /// <param name="setup"></param>
        public void InsertOrUpdate(Setup setup)
        {
            var tx = GetTransaction(setup.ProjectId);
            if (tx == null) return;
            tx.InsertOrUpdate(setup);
        }

        /// <summary>
        /// Creates a Point
        /// </summary>
        /// <param name="point"></param>
        public void InsertOrUpdate(Point point)
        {
            var tx = GetTransaction(point.ProjectId);
            if (tx == null) return;
            tx.InsertOrUpdate(point);
        }

        public void InsertOrUpdate(Guid projectId, ActivityGroup activityGroup)
        {
            var tx = GetTransaction(projectId);
            if (tx == null) return;
            tx.InsertOrUpdate(projectId, activityGroup);
        }

        public void InsertOrUpdate(Result result)
        {
            var tx = GetTransaction(result.ProjectId);
            if (tx == null) return;
            tx.InsertOrUpdate(result);
        }

        /// <summary>
        /// Must be called before any WriteBinaryData for this result. It checks that the project
        /// exists, that no measurement for this result id is already running, and that the setup
        /// exists; then it renames the result, verifies that the drive is available, and creates
        /// one blob per binary type.
        /// </summary>
        public string PrepareTaskResult(Result result, BinaryType[] blobTypes)
        {
            if (result == null)
                throw new ArgumentNullException("result");

            if (!fileSystemManager.ContainsProjectInfo(result.ProjectId))
                throw new InvalidOperationException("Result does not refer to a valid project");

            var tx = GetTransaction(result.ProjectId);

            // A result that is already active throws here, so WriteBinaryData can never see two
            // blob sets for the same id.
            if (resultToActiveBlobsMap.ContainsKey(result.Id))
                throw new InvalidOperationException();

            // The setup is needed both for validation and because blob paths are built from the
            // setup and the result.
            var setup = tx.LoadSetup(result.ProjectId, result.SetupId);
            if (setup == null)
                throw new ArgumentException("Invalid SetupId in result");

            // generate unique result name
            result.Name = tx.RecommendResultName(result.ProjectId, result);
            
            // if project location is configured and accessible
            ThrowIfProjectLocationIsNotAvailable(setup.ProjectId);

            // create sub-directory for each setup only
            // in case we want to add measuretos for existing results later on
            var projectInfo = GetProjectInfo(result.ProjectId);

            // Blobs collect here one by one, so the catch block can roll back exactly those that
            // were created before a failure.
            var blobs = new ResultBlobs();
            try
            {
                // If we create a result that may save images, check if the result directory already exists.
                // This may happen, when a result is deleted in the active project for which images where created of that result. 
                // In this case we rename the binary directory.
                if (result is ImageScanResult || result is ImageScanExtCamResult)
                {
                    CreateResultDirectoryIfNecessary(setup, result, blobTypes);
                }
                else if(result is RangeScanResult)
                {
                    // Range-scan results always receive three extra blob types in addition to the
                    // ones requested. The directory check and the blob creation below both use the
                    // extended list.
                    var newBlobTypes = blobTypes.ToList();
                    newBlobTypes.AddRange(new []{BinaryType.SphereCorrection, BinaryType.ScanEnvironmentalCorrection, BinaryType.ScanStaticsParameters});
                    blobTypes = newBlobTypes.ToArray();
                    CreateResultDirectoryIfNecessary(setup, result, blobTypes);
                }


                // The project folder comes from the project's storage location root and its name,
                // the same layout used by import and clone.
                var root = GetStorageLocationRoot(projectInfo.Location);
                var path = P20ProjectFormat.GetProjectPath(root, projectInfo.Name);

                foreach (var blobType in blobTypes)
                {
                    // If blobTypes contains the same type twice, the second blob replaces the
                    // first in the indexer without being rolled back.
                    var blob = P20ProjectFormat.CreateBlob(blobType, path, setup, result);
                    blobs[blobType] = blob;
                }
                // The result becomes active only after every blob was created successfully; a
                // failure leaves no map entry behind.
                resultToActiveBlobsMap[result.Id] = blobs;
            }
            catch
            {
                // Rolls back the blobs created so far and rethrows, so the caller still sees the
                // original exception.
                blobs.Rollback();
                throw;
            }

            // Clears the write cache so the next WriteBinaryData looks up its blob in the map and
            // does not reuse one from a previous result.
            currentTaskResultBlob = null;

            return result.Name; // new name of result (automatically generated ending with -#)
        }

        /// <summary>
        /// Handles a result folder that already contains files. If the database references slices
        /// in that folder, the result is renamed; otherwise the folder is moved aside with a "_bkp"
        /// suffix. Later blob types in the loop use the new name.
        /// </summary>
        private void CreateResultDirectoryIfNecessary(Setup setup, Result result, BinaryType[] blobTypes)
        {
            var projectInfo = GetProjectInfo(result.ProjectId);

            var root = GetStorageLocationRoot(projectInfo.Location);
            var projectPath = P20ProjectFormat.GetProjectPath(root, projectInfo.Name);

            foreach (var blobType in blobTypes)
            {
                // The relative path depends on result.Name, so after a rename in an earlier
                // iteration the following blob types are checked under the new name.
                var relativePath = Blob.GetResultRelativePath(setup, result, blobType);
                var absolutePath = Path.Combine(projectPath, relativePath);
                // An existing folder with no files is left alone and reused.
                if (Directory.Exists(absolutePath) && Directory.EnumerateFiles(absolutePath).Any())
                {
                    // Slices are matched by comparing the directory part of each stored path with
                    // the result folder, ignoring case.
                    var blobSliceData = GetBlobSlices(projectInfo.Id);
                    // Any single referenced slice in the folder is enough to keep the folder and
                    // rename the result instead.
                    var exist = blobSliceData.Any(s => string.Equals(Path.GetDirectoryName(s.Path), relativePath, StringComparison.InvariantCultureIgnoreCase));
                    if (exist)
                    {
                        // The new name only bumps the trailing number once; a folder for the new
                        // name is not checked again in this iteration.
                        result.Name = IncreaseNumber(result.Name);
                        Tracer.TraceEvent(TraceEventType.Warning, 0, "A directory named {0} already existed containing binary files referenced in the database. The current result has been renamed to {1}", relativePath, result.Name);
                    }
                    else
                    {
                        // Directory.Move throws if the "_bkp" folder already exists. That
                        // exception reaches PrepareTaskResult, which rolls back and rethrows it.
                        Directory.Move(absolutePath, absolutePath + "_bkp");
                        Tracer.TraceEvent(TraceEventType.Warning, 0, "A directory named {0} already existed containing binary files not referenced in the database. It has been renamed to {0}_bkp", relativePath);
                    }
                }
            } // foreach (var blobType in blobTypes)
        }

        /// <summary>
        /// Increments the number after the last hyphen and keeps the rest: "Scan-3" becomes
        /// "Scan-4" and "A-B-9" becomes "A-B-10". If that last part is not an integer,
        /// Convert.ToInt32 throws a FormatException.
        /// </summary>
        private static string IncreaseNumber(string name)
        {
            var parts = name.Split('-');
            var nr = Convert.ToInt32(parts[parts.Length - 1]) + 1;
            parts[parts.Length - 1] = nr.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return string.Join("-", parts);
        }

        /// <summary>
        /// Schreibt die Daten einer Ergebnisdatei.
        /// </summary>
        /// <param name="binaryData">Blob data with infos</param>
        public void WriteBinaryData(BinaryData binaryData)
        {
            // some sort of caching: do not look up in dictionary if
            // consecutive packets are coming at a time
            if ((currentTaskResultBlob == null)
                || (currentTaskResultBlob.ResultId != binaryData.ResultId)
                || (currentTaskResultBlob.Type != binaryData.BinaryType))
            {
                // A packet for a result id that PrepareTaskResult never registered, or that
                // FinalizeResult already removed, throws ArgumentException.
                ResultBlobs blobs;
                if (!resultToActiveBlobsMap.TryGetValue(binaryData.ResultId, out blobs))
                    throw new ArgumentException("Invalid Result Id");

                // The indexer throws KeyNotFoundException when the packet's binary type was not
                // among the types prepared for this result.
                currentTaskResultBlob = blobs[binaryData.BinaryType];
            }

            // Packets for the same result and type go to the same cached blob without a dictionary
            // lookup; a change of either value refreshes the cache.
            currentTaskResultBlob.WriteBinaryData(binaryData);
        }

        /// <summary>
        /// Caches the blob of the most recent packet. It is reset by PrepareTaskResult, so it never
        /// outlives the prepare/finalize cycle of a result.
        /// </summary>
        private IBlob currentTaskResultBlob;

        /// <summary>
        /// Finalisiert das letzte Ergebnis
        /// </summary>
        /// <param name="result"></param>
        public void FinalizeResult(Result result)
        {
            // Ends a measurement started with PrepareTaskResult. The result row is always staged;
            // its blobs are committed and recorded when there is no error, or rolled back and
            // recorded when there is one. Finally the sizes are updated and the transaction is
            // committed.
            if (result == null)
                throw new ArgumentNullException("result");

            // The null case is only reachable for a Guid.Empty project id on a fresh store.
            var tx = GetTransaction(result.ProjectId);
            if (tx == null)
                throw new InvalidOperationException("Unknown Result");

            Tracer.TraceInformation("FinalizeResult");
            if (!string.IsNullOrEmpty(result.Error))
            {
                Tracer.TraceEvent(TraceEventType.Warning, 0, "Error received in result: {0}", result.Error);
            }

            // Das Ergebnis muß immer gespeichert werden, aber die Binären Daten nur falls das Ergebnis fehlerfrei ist                       
            tx.InsertOrUpdate(result);
            // Without registered blobs the method returns right after staging the result, so the
            // size update and commit at the end of the method are skipped.
            ResultBlobs resultBlobs = null;
            resultToActiveBlobsMap.TryGetValue(result.Id, out resultBlobs);
            if (resultBlobs == null) return;

            // commit or rollback binary blobs because setup is complete
            resultToActiveBlobsMap.Remove(result.Id);

            // An empty or null Error means success, so the blob files are committed and their
            // records inserted in the transaction.
            if (string.IsNullOrEmpty(result.Error))
            {
                try
                {
                    Tracer.TraceEvent(TraceEventType.Verbose, 0, "Commit Binary transaction");
                    // If committing or recording fails, the exception message becomes
                    // result.Error, which sends the result into the rollback branch below.
                    resultBlobs.Commit();
                    tx.InsertResultBlobs(result.ProjectId, resultBlobs.GetBlobs());
                }
                catch(Exception ex)
                {
                    Tracer.TraceException(ex);
                    result.Error = ex.Message;
                }
            }
            // Runs both for errors reported by the measurement and for a failed blob commit just
            // above, because it checks Error again after that step.
            if (!string.IsNullOrEmpty(result.Error)) // Im Fehlerfall immer rollback
            {
                try
                {
                    Tracer.TraceEvent(TraceEventType.Verbose, 0, "Rollback Binary transaction");
                    resultBlobs.Rollback();
                    // Blob records are inserted after the rollback as well, so the database
                    // reflects what the rolled-back blobs report.
                    tx.InsertResultBlobs(result.ProjectId, resultBlobs.GetBlobs());
                }
                catch (Exception ex)
                {
                    Tracer.TraceException(ex);
                }
            }
            try
            {
                // Disposal errors are only traced, so the final size update and commit still run.
                resultBlobs.Dispose();
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex);
            }


            try
            {
                // Refreshes the project and result sizes from disk after the blobs are final, then
                // saves the result again with TotalSize set.
                var info = GetProjectInfo(result.ProjectId);
                info.Size = GetProjectSize(info);
                result.TotalSize = GetResultSize(result, info);

                tx.InsertOrUpdate(result);

                // A failed commit is turned into an IOException; like any exception in this block
                // it is traced and rethrown to the caller.
                if (!tx.Commit())
                    throw new IOException("The result could not be committed");
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex);
                throw;
            }
        }

        /// <summary>
        /// Import result from source scan store to this scan store
        /// </summary>
        /// <param name="sourceScanStore">The source scan store</param>
        /// <param name="sourceResult">The Result to import</param>
        /// <param name="progress">ProgressBar, if null, no progress will be displayed</param>
        /// <param name="cancellationToken">CancellationToken</param>
        /// <returns>true if import was success, false on failed</returns>
        public bool ImportResult(IScanStore sourceScanStore, Result sourceResult, Progress progress, System.Threading.CancellationToken cancellationToken)
        {
            // Wraps the single result in an array, so it has the same semantics as the batch
            // import.
            return ImportResults(sourceScanStore, new[] { sourceResult }, progress, cancellationToken);
        }

        /// <summary>
        /// Import results from source scan store to this scan store
        /// </summary>
        /// <param name="sourceScanStore">The source scan store</param>
        /// <param name="sourceResults">The Results to import</param>
        /// <param name="progress">ProgressBar, if null, no progress will be displayed</param>
        /// <param name="cancellationToken">CancellationToken</param>
        /// <returns>true if import was success, false on failed</returns>
        public bool ImportResults(IScanStore sourceScanStore, IEnumerable<Result> sourceResults, Progress progress, System.Threading.CancellationToken cancellationToken)
        {
            // Copies results with any missing project, setup, setup calculation, thumbnail,
            // activity and slice records from the source store, then copies the referenced blob
            // files. It returns false only when cancelled during a file copy; a null or empty list
            // returns true at once.
            if (sourceResults == null || sourceResults.Count() == 0)
            {
                return true;
            }

            var blobSlices = new List<Tuple<BlobSliceData, ProjectInfo>>();

            // Intensity maps are fetched once, from the project of the first result only; results
            // of other projects look them up in this same list.
            var userIntensityMaps = sourceScanStore.GetUserIntensityMaps(sourceResults.First().ProjectId);
            foreach (var sourceResult in sourceResults)
            {
                // The project is looked up by the source result's project id, so the destination
                // keeps the same project id as the source.
                var projectInfo = LoadProjectInfo(sourceResult.ProjectId);

                // Falls das Projekt noch nicht vorhanden ist, dieses aber erstellen.
                if (projectInfo == null)
                {
                    // A missing project is created without setups, because setups are copied one
                    // by one below, each only when the destination lacks it.
                    var project = sourceScanStore.GetProject(sourceResult.ProjectId);
                    // Die Setups werden gelöscht weil diese bereits mit dem Projekt kopiert wurden
                    // Sollte sich zu einem späteren Zeitpunkt herausstellen, dass Ergebnisse ohne Statio-
                    // Daten importiert werden sollen, dann müssen hier die Setups gelöscht und danach
                    // das Projekt wieder geschrieben werden.
                    var setups = project.Setups.ToList();
                    // Setups are copied into a list first because RemoveSetup changes
                    // project.Setups while it is being enumerated.
                    foreach (var setup in setups)
                    {
                        project.RemoveSetup(setup);
                    }
                    // Committed immediately by InsertOrUpdate(Project), so the LoadProjectInfo
                    // call right after it finds the new project.
                    InsertOrUpdate(project);
                    projectInfo = LoadProjectInfo(sourceResult.ProjectId);
                }

                // Falls Setup noch nicht vorhanden ist, dieses aber erstellen.
                var setupInDestination = LoadSetup(sourceResult.ProjectId, sourceResult.SetupId);
                // A setup that already exists in the destination is kept, and its calculation
                // result and thumbnail are not copied again.
                if (setupInDestination == null)
                {
                    // Neues Setup kopieren falls nicht vorhanden

                    // Setup und Berechnungsergebnis kopieren
                    var nominalsSetup = sourceScanStore.GetSetup(sourceResult.ProjectId, sourceResult.SetupId);
                    // Only the last CalculateSetupResult of the source setup is copied next.
                    InsertOrUpdate(nominalsSetup);

                    // das letzte Berechnungsergebnis zu dem Setup gibt es im gewählten Projekt
                    var calculateSetupResult = sourceScanStore.GetResults(sourceResult.ProjectId, sourceResult.SetupId).OfType<CalculateSetupResult>().LastOrDefault();
                    if (calculateSetupResult != null)
                    {
                        InsertOrUpdate(calculateSetupResult);
                    }

                    // The thumbnail is stored as a record and as a blob, and its slice is queued
                    // so its file is copied with the other blob files.
                    var thumbnail = sourceScanStore.GetThumbnail(nominalsSetup.ProjectId, nominalsSetup.ThumbnailId);
                    if (thumbnail != null)
                    {
                        InsertOrUpdate(thumbnail);                      // Thumbnail in Datenbank
                        InsertThumbnailBlob(thumbnail);                 // Thumbnail als Blob

                        // Each queued slice carries the destination project info, which later
                        // decides the target folder of the file.
                        var slice = Tuple.Create(thumbnail.BlobData, projectInfo);
                        blobSlices.Add(slice);
                    }
                }

                // Versuche Result zu lesen, falls es das nicht gibt, dann diesen in das aktuelle Projekt kopieren.
                var result = LoadResult(sourceResult.ProjectId, sourceResult.Id);
                // A result that already exists in the destination is skipped completely, including
                // its blobs.
                if (result == null)
                {
                    // Uses the transaction of the destination project; projectInfo.Id equals
                    // sourceResult.ProjectId here, so no extra switch happens.
                    var tx = GetTransaction(projectInfo.Id);

                    tx.InsertOrUpdate(sourceResult);

                    var activity = sourceScanStore.GetActivity(sourceResult.ProjectId, sourceResult.ActivityId);
                    // The source activity is wrapped in a new activity group named after the
                    // result.
                    tx.InsertOrUpdate(sourceResult.ProjectId, new ActivityGroup(sourceResult.Name, new[] { activity }));


                    // Kopieren der Messergebnisse und Blobs
                    if (sourceResult is ScanResult)
                    {
                        // The intensity map is matched by the result's own id.
                        var userIntensityMap = userIntensityMaps.FirstOrDefault(c => (c.Id == sourceResult.Id));
                        if (userIntensityMap != null)
                        {
                            tx.InsertOrUpdate(projectInfo.Id, userIntensityMap);
                        }

                        var scanResult = sourceResult as ScanResult;
                        // Scan slice records are inserted, and their blob files are queued for
                        // copying.
                        tx.InsertScanSlices(projectInfo.Id, scanResult._ScanSlices.Values);
                        var scanBlobSlices = scanResult._ScanSlices.Values.Select(c => c.BlobSliceData).Select(c => Tuple.Create(c, projectInfo));
                        blobSlices.AddRange(scanBlobSlices);

                        if (scanResult.Lwpos != null)
                        {
                            tx.InsertLwpoSlices(projectInfo.Id, scanResult.Lwpos.Values);
                            var lwpoBlobSlices = scanResult.Lwpos.Select(c => c.Value.BlobSliceData).Select(c => Tuple.Create(c, projectInfo));

                            blobSlices.AddRange(lwpoBlobSlices);
                        }
                    }
                    else if (sourceResult is ImageScanResult)
                    {
                        var imageScanResult = sourceResult as ImageScanResult;
                        tx.InsertPictures(projectInfo.Id, imageScanResult.Pictures);
                        var picturesBlobSlices = imageScanResult.Pictures.Select(c => c.Blob).Select(c => Tuple.Create(c, projectInfo));

                        blobSlices.AddRange(picturesBlobSlices);
                    }
                    else if (sourceResult is ImageScanExtCamResult)
                    {
                        var imageScanExtCamResult = sourceResult as ImageScanExtCamResult;
                        tx.InsertPictures(projectInfo.Id, imageScanExtCamResult.Pictures);
                        var picturesBlobSlices = imageScanExtCamResult.Pictures.Select(c => c.Blob).Select(c => Tuple.Create(c, projectInfo));

                        blobSlices.AddRange(picturesBlobSlices) ;
                    }                   
                    // Each imported result is committed right away, so earlier results remain
                    // stored even if a later iteration throws.
                    tx.Commit();
                }
            } // foreach(...)

            // Submit all changes
            SubmitChanges();

            // Copy Blobs
            long totalSize = 0;
            // The progress total is the sum of the recorded slice lengths, not the actual sizes of
            // the source streams.
            foreach (var blobSlice in blobSlices)
            {
                totalSize += blobSlice.Item1.Length;
            }

            long copied = 0;

            // When progress is null, no progress is reported, and cancellation still works through
            // the token.
            if (progress != null)
            {
                progress.ResetProgress(totalSize);
                progress.SetControlFlags(Progress.ControlFlags.Cancelable);
            }

            // Copies each queued blob file into the folder of its destination project, at the
            // slice's relative path.
            foreach (Tuple<BlobSliceData, ProjectInfo> blobSliceTuple in blobSlices)
            {
                var blobSlice = blobSliceTuple.Item1;
                var project = blobSliceTuple.Item2;

                try
                {
                    using (var currentblobSliceStream = sourceScanStore.GetBlobSliceStream(project.Id, blobSlice.BlobSliceId))
                    {
                        var blobSlicePath = blobSlice.Path;

                        Tracer.TraceEvent(TraceEventType.Verbose, 0, "Copy {0} ({1})", blobSlicePath, blobSlice.BinaryType);

                        var root = GetStorageLocationRoot(project.Location);
                        var path = P20ProjectFormat.GetProjectPath(root, project.Name);
                        var targetfilePath = Path.Combine(path, blobSlicePath);

                        if (progress != null)
                        {
                            progress.SetInfo(blobSlicePath);
                        }

                        // The shared copied counter keeps progress cumulative across files. A
                        // cancellation returns false right away and leaves the files copied so far
                        // in place.
                        if (!WriteStreamToFile(currentblobSliceStream, targetfilePath, progress, cancellationToken,
                            ref copied))
                        {
                            // canceled
                            return false;
                        }
                    }
                }
                catch (FaultException<ScanStoreFault>)
                {
                    // A blob that the source store reports as missing only produces a warning; the
                    // remaining files are still copied.
                    Tracer.TraceEvent(TraceEventType.Warning, 0, "Blob {0} ({1}) does not exist", blobSlice.Path, blobSlice.BinaryType);
                }
            }
            // Reaching this line means no cancellation happened, even if some blobs were missing.
            return true;
        }

        #region Attach/Detach

        /// <summary>
        /// Attach, detach and listing of locations are handed straight to the file-system manager.
        /// </summary>
        public List<StorageLocation> GetAttachedLocations()
        {
            return fileSystemManager.GetAttachedLocations();
        }

        public bool AttachLocation(StorageLocation loc)
        {
            return fileSystemManager.AttachLocation(loc);
        }

        /// <summary>
        /// Detaches without clearing content; CloneProject and ImportProject call this to force a
        /// re-attach that indexes new files.
        /// </summary>
        public bool DetachLocation(StorageLocation loc)
        {
            return fileSystemManager.DetachLocation(loc, false);
        }

        #endregion

        #region IScanStoreImpl Members

        /// <summary>
        /// Size of the project folder on disk, computed from the location root and project name.
        /// </summary>
        private long GetProjectSize(ProjectInfo info)
        {
            var root = GetStorageLocationRoot(info.Location);
            return P20ProjectFormat.GetProjectSize(root, info.Name);
        }

        /// <summary>
        /// Needs the setup because the folder layout of a result depends on its setup.
        /// </summary>
        private long GetResultSize(Result result, ProjectInfo projectInfo)
        {
            var root = GetStorageLocationRoot(projectInfo.Location);
            var setup = LoadSetup(result.ProjectId, result.SetupId);

            return P20ProjectFormat.GetResultSize(root, projectInfo.Name, setup, result);
        }

        /// <summary>
        /// Throws DriveNotAvailableException when the location's drive is not available; otherwise
        /// returns normally.
        /// </summary>
        public void ThrowIfProjectLocationIsNotAvailable(StorageLocation location)
        {
            var diskInfo = GetDiskInfo(location);
            if (!diskInfo.Available) throw new DriveNotAvailableException(string.Format("Drive of project path '{0}' is not available", location));
        }

        /// <summary>
        /// An unknown project id is not treated as an error here; the availability check is simply
        /// skipped.
        /// </summary>
        public void ThrowIfProjectLocationIsNotAvailable(Guid projectId)
        {
            var projectInfo = GetProjectInfo(projectId);
            if (projectInfo == null)
            {
                // ignore
                return;
            }

            ThrowIfProjectLocationIsNotAvailable(projectInfo.Location);
        }

        /// <summary>
        /// Returns false without copying when the destination is unavailable or cancellation was
        /// already requested. The project keeps its name at the destination.
        /// </summary>
        public bool CloneProject(ProjectInfo projectInfo, StorageLocation destination, bool cleanDestination, Progress progress, Progress subProgress, System.Threading.CancellationToken cancellationToken)
        {
            var diskInfo = GetDiskInfo(destination);
            if (!diskInfo.Available || cancellationToken.IsCancellationRequested) // cancel
                return false;

            var sourceRoot = GetStorageLocationRoot(projectInfo.Location);
            var destRoot = GetStorageLocationRoot(destination);
            var sourceProject = projectInfo.Name;
            var destProject = projectInfo.Name;

            // The whole copy, including the meaning of cleanDestination, is done by the project
            // format.
            var cloned = P20ProjectFormat.CloneProject(sourceRoot, sourceProject, destRoot, destProject, cleanDestination, progress, subProgress, cancellationToken);

            // Destination might have to be attached to OS be think of another USB storage) after cloning via the
            // file API
            if (cloned)
            {
                // After a successful clone the destination is detached and the project list
                // reloaded, so the new project becomes visible.
                DetachLocation(destination);  // forces re-attach
                fileSystemManager.LoadProjectInfos();
            }

            return cloned;
        }

        /// <summary>
        /// Copies a whole project from another store. The project database stream is written as
        /// Project.prj, then each setup's Project.prj, then every blob file. It returns false if
        /// the destination is unavailable, if a project with the same name exists there and
        /// cleanDestination is false, or if a blob copy is cancelled.
        /// </summary>
        public bool ImportProject(Guid projectId, IScanStore sourceScanStore, StorageLocation destLocation, bool cleanDestination, Progress progress, System.Threading.CancellationToken cancellationToken)
        {
            var root = GetStorageLocationRoot(destLocation);

            // Availability is checked before anything is read from the source store.
            if (!GetDiskInfo(destLocation).Available)
            {
                Tracer.TraceEvent(TraceEventType.Warning, 0, string.Format("The drive of the location {0} ({1}) is not available!", destLocation, root));
                return false;
            }

            // combination name/location is unique key
            var projectInfo = sourceScanStore.GetProjectInfo(projectId);
            // Name and location together identify a project, so the same name in another location
            // is not a conflict.
            if (fileSystemManager.LoadProjectInfos().Any(c => c.Name == projectInfo.Name && c.Location == destLocation))
            {
                if (!cleanDestination)
                {
                    Tracer.TraceEvent(TraceEventType.Warning, 0, string.Format("Project with name {0} already exists!", projectInfo.Name));
                    return false;
                }
                Tracer.TraceEvent(TraceEventType.Warning, 0, string.Format("Overwrite existing project with name {0}!", projectInfo.Name));
            }
            var projectPath = P20ProjectFormat.GetProjectPath(root, projectInfo.Name);

            // Blob slice id Guid.Empty asks the source for the project database itself. It is
            // buffered in memory so its length is known and it can be rewound for the write below.
            var storeStream = sourceScanStore.GetBlobSliceStream(projectId, Guid.Empty);
            var activeMemoryStream = new MemoryStream();
            storeStream.CopyTo(activeMemoryStream);
            storeStream.Dispose();
            activeMemoryStream.Position = 0;
            storeStream = activeMemoryStream;
            storeStream.Position = 0;

            var blobs = sourceScanStore.GetBlobSlices(projectInfo.Id);
            var relativeFilePaths = new List<string>();
            var project = sourceScanStore.GetProject(projectId);

            foreach (var setup in project.Setups)
            {
                relativeFilePaths.Add(Path.Combine(project.Name, P20ProjectFormat.GetSetupPath(setup.StationPoint.Name, setup.Name), "Project.prj"));          // setup project binary
            }

            // Every setup file is counted at the size of the main database stream, since their
            // real sizes are not known in advance. Example: a 5 MB database, 3 setups and 100 MB
            // of blobs give 5 × 4 + 100 = 120 MB.
            long totalSize = storeStream.Length * (relativeFilePaths.Count + 1);
            foreach (var item in blobs)
            {
                totalSize += item.Length;
            }

            if (progress != null)
            {
                progress.ResetProgress(totalSize);
                progress.SetControlFlags(Progress.ControlFlags.Cancelable);
            }

            long copied = 0;

            storeStream.Position = 0;
            // Write store data 
            var targetfilePath = Path.Combine(projectPath, "Project.prj");
            // Advances copied by the database length, so setup and blob progress continue from
            // there.
            WriteStreamToFile(storeStream, targetfilePath, progress, cancellationToken, ref copied);

            // Setup-file progress is tracked separately from copied, starting at the task progress
            // reached after the database copy.
            var taskProgress = progress != null ? progress.TaskProgress : 0;

            // Write Project file
            foreach (var relativeFilePath in relativeFilePaths)
            {
                try
                {
                    // The source may return null for a missing file, and that file is then skipped
                    // without a warning. Missing files reported through a fault are only logged.
                    using (var currentFileStream = sourceScanStore.GetFileStream(relativeFilePath))
                    {
                        if (currentFileStream != null)
                        {
                            var memoryStream = new MemoryStream();
                            currentFileStream.CopyTo(memoryStream);
                            memoryStream.Seek(0, SeekOrigin.Begin);
                            // These files go under the destination root plus a path that already
                            // starts with the project name. They pass no progress object, so they
                            // do not move the progress bar themselves.
                            WriteStreamToFile(memoryStream, Path.Combine(root, relativeFilePath), null, cancellationToken, ref copied);
                        }
                    }
                }
                catch (FaultException<ScanStoreFault> ex)
                {
                    Tracer.TraceEvent(TraceEventType.Warning, 0, "Backup file {0} not found - {1}", relativeFilePath, ex.Detail.Type);
                }
                catch (FaultException)
                {
                    Tracer.TraceEvent(TraceEventType.Warning, 0, "Backup file {0} not found", relativeFilePath);
                }
                if (progress != null)
                {
                    // Adds one database-sized step for each setup file, whether or not it was
                    // actually copied, which matches how the total was estimated.
                    taskProgress += storeStream.Length;
                    progress.SetTaskProgress(taskProgress);
                }
            }

            // Write blobs
            foreach (var blob in blobs)
            {
                Stream currentblobSliceStream;
                try
                {
                    // A blob whose stream cannot be opened because of a store fault is skipped
                    // with a warning.
                    currentblobSliceStream = sourceScanStore.GetBlobSliceStream(projectInfo.Id, blob.BlobSliceId);
                }
                catch (FaultException<ScanStoreFault>)
                {
                    Tracer.TraceEvent(TraceEventType.Warning, 0, "Blob {0} ({1}) not found", blob.Path, blob.BinaryType);
                    continue; // Blob did not exist, continue with next blob.
                }

                using (currentblobSliceStream)
                {
                    targetfilePath = Path.Combine(projectPath, blob.Path);

                    Tracer.TraceEvent(TraceEventType.Verbose, 0, "Copy {0} ({1})", blob.Path, blob.BinaryType);

                    if (progress != null)
                    {
                        progress.SetInfo(blob.Path);
                    }

                    // Progress continues from the shared copied counter. Because the setup files
                    // also went through WriteStreamToFile with that counter, their real bytes are
                    // included in the value shown here.
                    if (!WriteStreamToFile(currentblobSliceStream, targetfilePath, progress, cancellationToken, ref copied))
                    {
                        // canceled
                        return false;
                    }
                }
            }
            // The detach makes the file-system manager pick up the new folder on re-attach;
            // reloading the list makes the imported project visible.
            DetachLocation(destLocation); // re-attach indexes the imported project
            fileSystemManager.LoadProjectInfos();
            return true;
        }

        /// <summary>
        /// Copies a stream to a new or truncated file, creating missing folders first. It adds each
        /// read to bytesCopied so callers can track progress across several files, and returns
        /// false on cancellation.
        /// </summary>
        private bool WriteStreamToFile(Stream storeStream, string targetfilePath,
            Progress progress,
            System.Threading.CancellationToken cancellationToken,
            ref long bytesCopied)
        {
            // Copies in chunks of 2 MiB, so memory use stays fixed whatever the size of the file.
            var buffer = new byte[2 * 1024 * 1024]; // 2 MB Buffer
            var dir = Path.GetDirectoryName(targetfilePath);
            Directory.CreateDirectory(dir);

            // Cancellation is checked after the folder is created but before the file is opened,
            // so a cancelled copy may leave an empty folder behind.
            if (cancellationToken.IsCancellationRequested)
            {
                return false;
            }
            var start = Environment.TickCount;
            long targetFileLength = 0;
            // FileMode.Create truncates an existing file, so repeated imports overwrite earlier
            // copies.
            using (var fileStream = new FileStream(targetfilePath, FileMode.Create, FileAccess.ReadWrite))
            {
                while (true)
                {
                    var count = storeStream.Read(buffer, 0, buffer.Length);
                    // The counter is raised before the cancellation check, so after a cancel it
                    // includes the last chunk that was read but not written.
                    bytesCopied += count;
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return false;
                    }
                    if (progress != null)
                    {
                        // Progress is absolute, because bytesCopied keeps growing across files.
                        progress.SetTaskProgress(bytesCopied);
                    }

                    // EndOfStream
                    if (count == 0)
                    {
                        break;
                    }

                    fileStream.Write(buffer, 0, count);
                }
                fileStream.Flush();
                targetFileLength = fileStream.Length;
            }

            var timeDiff = Environment.TickCount - start;

            // Throughput uses whole milliseconds from Environment.TickCount. Example: a 20 MiB
            // file copied in 2000 ms logs 10 MB/s.
            double mbps = 1000 * (targetFileLength / (double)(1024 * 1024)) / timeDiff; // in MB/s
            Tracer.TraceInformation("Blob {0} copied ({1} MB/s)",
                Path.GetFileName(targetfilePath), Math.Round(mbps, 1));

            return true;
        }
        
        /// <summary>
        /// Submit all Changes to the StorageContainer
        /// </summary>
        public void SubmitChanges()
        {
            // Commits the open transaction only while its project still exists.
            if (transaction == null) return;

            // commit current transaction if project is still there
            // if it is a new project (TransactionProjectId) is still empty -> please not test
            // with if( transaction.TransactionProjektId == Guid.Empty) ...
            var projectInfo = GetProjectInfo(transactionProjectId);
            // When the project is gone, for example deleted meanwhile, the id is reset to
            // Guid.Empty and nothing is committed. The transaction object stays, and a later call
            // for Guid.Empty reuses it while another id commits it.
            if (projectInfo == null)
            {
                transactionProjectId = Guid.Empty;
                return;
            }

            transaction.Commit();
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The handler is copied to a local first, so a subscriber removed between the null check
        /// and the call cannot cause a NullReferenceException.
        /// </summary>
        protected virtual void OnDiskInfoChanged(DiskInfoChangedEventArgs e)
        {
            EventHandler<DiskInfoChangedEventArgs> handler = DiskInfoChanged;
            handler?.Invoke(this, e);
        }
        #endregion

        /// <summary>
        /// Groups the blobs of one running result by binary type, so they can be committed, rolled
        /// back, listed and disposed together. Each type holds at most one blob.
        /// </summary>
        private class ResultBlobs : IDisposable
        {

            public void Commit()
            {
                // Commits each blob in turn; an exception stops the loop and leaves the remaining
                // blobs uncommitted.
                foreach (var r in blobs.Values) r.Commit();
            }

            public void Rollback()
            {
                foreach (var r in blobs.Values) r.Rollback();
            }

            public IEnumerable<IBlob> GetBlobs()
            {
                return blobs.Values;
            }

            Dictionary<BinaryType, IBlob> blobs = new Dictionary<BinaryType, IBlob>();

            public IBlob this[BinaryType type]
            {
                get { return blobs[type]; }
                set { blobs[type] = value; }
            }

            /// <summary>
            /// Finalisation is suppressed before disposing, so the finalizer does not run
            /// Dispose(false) on blobs that were already disposed.
            /// </summary>
            public void Dispose()
            {
                GC.SuppressFinalize(this);
                lock (this)
                {
                    Dispose(true);
                }
            }

            /// <summary>
            /// Sets the dictionary to null, so the indexer and Commit, Rollback and GetBlobs throw
            /// if they are used after Dispose.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                foreach (Blob blob in blobs.Values)
                {
                    blob.Dispose();
                }

                //  Free any other managed objects here.
                blobs = null;
            }

            /// <summary>
            /// Disposes the blobs from the finalizer when Dispose was never called; any exception
            /// is swallowed so it cannot escape the finalizer thread.
            /// </summary>
            ~ResultBlobs()
            {
                try
                {
                    Dispose(false);
                }
                catch
                {
                }
            }

        }
    }
}
