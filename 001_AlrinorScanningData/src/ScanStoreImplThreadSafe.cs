/*
 * Wraps another IScanStoreImpl so that calls from many threads reach it in an ordered way. Each
 * method takes the shared Lock from the base class, forwards the same arguments to the wrapped
 * store, and releases the lock in a finally block even when the call throws. Five lookups (project
 * info, storage root, attached locations, file names and file streams) take the read lock and can
 * run together. Every other forwarded method takes the write lock and runs alone, including
 * GetDiskInfo, LoadProjectInfos and HasSufficientDiskSpace. Disk-information events from the
 * wrapped store are raised again with this wrapper as sender, and disposing the wrapper disposes
 * the wrapped store.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Alrinor.Scanning.Measurement;
using System.Runtime.CompilerServices;

namespace Alrinor.Scanning.Data
{
    public class ScanStoreImplThreadSafe : ScanStoreTransactionBaseThreadSafe, IScanStoreImpl
    {
        #region Fields 
 
        /// <summary>
        /// The wrapped store. Every forwarded call and the Tracer property go to it, and it is also
        /// handed to the base constructor.
        /// </summary>
        private readonly IScanStoreImpl _ScanStoreImpl;

        #endregion 

        #region StackTrace

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ScanStoreImplThreadSafe(IScanStoreImpl implementation)
            : base(implementation)
        {
            _ScanStoreImpl = implementation;
            // Subscribing here lets events from the wrapped store reach this wrapper's own
            // subscribers through OnDiskInfoChanged.
            _ScanStoreImpl.DiskInfoChanged += BackendImpl_DiskInfoChanged;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ProjectInfo GetProjectInfo(Guid projectId)
        {
            try
            {
                // Under the read lock other readers may run at the same time, but no write-locked
                // call can run until it is released.
                Lock.EnterReadLock();
                return _ScanStoreImpl.GetProjectInfo(projectId);
            }
            finally
            {
                Lock.ExitReadLock();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitDataPath(StorageLocation storageLocation, string path, bool loadProjects = true)
        {
            try
            {
                // The write lock waits for current readers and writers to leave, then blocks every
                // other call, so nothing runs through this wrapper while the data path changes.
                Lock.EnterWriteLock();
                _ScanStoreImpl.InitDataPath(storageLocation, path, loadProjects);
            }
            finally
            {
                Lock.ExitWriteLock();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetStorageLocationRoot(StorageLocation location)
        {
            try
            {
                Lock.EnterReadLock();
                return _ScanStoreImpl.GetStorageLocationRoot(location);
            }
            finally
            {
                Lock.ExitReadLock();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<StorageLocation> GetAttachedLocations()
        {
            try
            {
                Lock.EnterReadLock();
                return _ScanStoreImpl.GetAttachedLocations();
            }
            finally
            {
                Lock.ExitReadLock();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string[] GetAllFilenames()
        {
            try
            {
                Lock.EnterReadLock();
                return _ScanStoreImpl.GetAllFilenames();
            }
            finally
            {
                Lock.ExitReadLock();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Stream GetFileStream(string filePath)
        {
            try
            {
                Lock.EnterReadLock();
                // The stream is returned after the read lock has been released, so reads and
                // writes on it happen outside the lock.
                return _ScanStoreImpl.GetFileStream(filePath);
            }
            finally
            {
                Lock.ExitReadLock();
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FormatPartition(StorageLocation location, Progress progress)
        {
            try
            {
                Lock.EnterWriteLock();
                // Formatting holds the write lock for its whole run, so every other call through
                // this wrapper waits until it ends.
                _ScanStoreImpl.FormatPartition(location, progress);
            }
            finally
            {
                Lock.ExitWriteLock();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DiskInfo GetDiskInfo(StorageLocation location)
        {
            try
            {
                // Although it only returns information, this call takes the write lock, so it
                // never runs alongside the read-locked lookups.
                Lock.EnterWriteLock();
                return _ScanStoreImpl.GetDiskInfo(location);
            }
            finally
            {
                Lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Raised by OnDiskInfoChanged whenever the wrapped store raises its own DiskInfoChanged,
        /// with this wrapper as sender.
        /// </summary>
        public event EventHandler<DiskInfoChangedEventArgs> DiskInfoChanged;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetProjectFormat(IProjectFormat projectFormat)
        {
            try
            {
                Lock.EnterWriteLock();
                _ScanStoreImpl.SetProjectFormat(projectFormat);
            }
            finally
            {
                Lock.ExitWriteLock();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]

        public List<ProjectInfo> LoadProjectInfos()
        {
            try
            {
                Lock.EnterWriteLock();
                // Loading takes the write lock, so no read-locked lookup such as GetProjectInfo
                // runs while the project list is being loaded.
                return _ScanStoreImpl.LoadProjectInfos();
            }
            finally
            {
                Lock.ExitWriteLock();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteProjects(StorageLocation loc)
        {
            try
            {
                Lock.EnterWriteLock();
                _ScanStoreImpl.DeleteProjects(loc);
            }
            finally
            {
                Lock.ExitWriteLock();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasSufficientDiskSpace(Guid projectId, Activity[] activities)
        {
            try
            {
                Lock.EnterWriteLock();
                // The check runs under the write lock, so no other call through this wrapper can
                // change storage while the answer is being worked out.
                return _ScanStoreImpl.HasSufficientDiskSpace(projectId, activities);
            }
            finally
            {
                Lock.ExitWriteLock();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string PrepareTaskResult(Result result, BinaryType[] blobTypes)
        {
            try
            {
                Lock.EnterWriteLock();
                // Preparing a result and the WriteBinaryData calls that follow are separate calls,
                // each taking the write lock on its own, so other callers may run between them.
                return _ScanStoreImpl.PrepareTaskResult(result, blobTypes);
            }
            finally
            {
                Lock.ExitWriteLock();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteBinaryData(BinaryData binaryData)
        {
            try
            {
                Lock.EnterWriteLock();
                // Each written line goes through the write lock, so concurrent writers are
                // serialised one line at a time.
                _ScanStoreImpl.WriteBinaryData(binaryData);
            }
            finally
            {
                Lock.ExitWriteLock();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FinalizeResult(Result result)
        {
            try
            {
                Lock.EnterWriteLock();
                _ScanStoreImpl.FinalizeResult(result);
            }
            finally
            {
                Lock.ExitWriteLock();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AttachLocation(StorageLocation loc)
        {
            try
            {
                Lock.EnterWriteLock();
                // Attaching and detaching change what GetAttachedLocations returns, so they take
                // the write lock that shuts out that read-locked lookup.
                return _ScanStoreImpl.AttachLocation(loc);
            }
            finally
            {
                Lock.ExitWriteLock();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DetachLocation(StorageLocation loc)
        {
            try
            {
                Lock.EnterWriteLock();
                return _ScanStoreImpl.DetachLocation(loc);
            }
            finally
            {
                Lock.ExitWriteLock();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ThrowIfProjectLocationIsNotAvailable(StorageLocation location)
        {
            try
            {
                Lock.EnterWriteLock();
                // Even this check-and-throw takes the write lock. An exception from the wrapped
                // store still passes through finally, so the lock is released before the exception
                // reaches the caller.
                _ScanStoreImpl.ThrowIfProjectLocationIsNotAvailable(location);
            }
            finally
            {
                Lock.ExitWriteLock();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ThrowIfProjectLocationIsNotAvailable(Guid projectId)
        {
            try
            {
                Lock.EnterWriteLock();
                _ScanStoreImpl.ThrowIfProjectLocationIsNotAvailable(projectId);
            }
            finally
            {
                Lock.ExitWriteLock();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CloneProject(ProjectInfo projectInfo, StorageLocation destination, bool cleanDestination, Progress progress, Progress subProgress, CancellationToken cancellationToken)
        {
            try
            {
                Lock.EnterWriteLock();
                // Cloning keeps the write lock until it returns, so every other call through this
                // wrapper, reads included, waits for it.
                return _ScanStoreImpl.CloneProject(projectInfo, destination, cleanDestination, progress, subProgress, cancellationToken);
            }
            finally
            {
                Lock.ExitWriteLock();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ImportProject(Guid projectId, IScanStore sourceScanStore, StorageLocation destLocation, bool cleanDestination, Progress progress, CancellationToken cancellationToken)
        {
            try
            {
                Lock.EnterWriteLock();
                // The source store is read while this wrapper's write lock is held, and only this
                // wrapper's lock is taken here.
                return _ScanStoreImpl.ImportProject(projectId, sourceScanStore, destLocation, cleanDestination, progress, cancellationToken);
            }
            finally
            {
                Lock.ExitWriteLock();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ImportResult(IScanStore sourceScanStore, Result sourceResult, Progress progress, CancellationToken cancellationToken)
        {
            try
            {
                Lock.EnterWriteLock();
                return _ScanStoreImpl.ImportResult(sourceScanStore, sourceResult, progress, cancellationToken);
            }
            finally
            {
                Lock.ExitWriteLock();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ImportResults(IScanStore sourceScanStore, IEnumerable<Result> sourceResults, Progress progress, CancellationToken cancellationToken)
        {
            try
            {
                Lock.EnterWriteLock();
                // All results are imported under one write lock rather than one per result, so no
                // other call through this wrapper runs between them.
                return _ScanStoreImpl.ImportResults(sourceScanStore, sourceResults, progress, cancellationToken);
            }
            finally
            {
                Lock.ExitWriteLock();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SubmitChanges()
        {
            try
            {
                Lock.EnterWriteLock();
                // Submitting shares the write lock with the writes, so it never runs in the middle
                // of another write-locked call.
                _ScanStoreImpl.SubmitChanges();
            }
            finally
            {
                Lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Reads through to the wrapped store without taking the lock.
        /// </summary>
        public TraceSource Tracer { [MethodImpl(MethodImplOptions.NoInlining)] get { return _ScanStoreImpl.Tracer; } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // Only an explicit Dispose (disposing true) touches the wrapped store. The base
            // cleanup runs afterwards in both cases.
            if (disposing && _ScanStoreImpl != null)
            {
                _ScanStoreImpl.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Event handling

        /// <summary>
        /// Virtual, so a derived wrapper can change how the event is raised.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnDiskInfoChanged(DiskInfoChangedEventArgs e)
        {
            // The handler is read once, so a subscriber leaving on another thread cannot null it
            // between the check and the call.
            DiskInfoChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Runs on whichever thread the wrapped store raises the event on, takes no lock, and
        /// passes the arguments on unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void BackendImpl_DiskInfoChanged(object sender, DiskInfoChangedEventArgs e)
        {
            OnDiskInfoChanged(e);
        }

        #endregion Event handling
    }
}
