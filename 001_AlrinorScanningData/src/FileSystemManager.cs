/*
 * Tracks the internal and external storage locations of scan projects, keeps an in-memory index of
 * project info for every attached location, and reports drive state through events. InitDataPath
 * sets each location's drive and project folder and starts a two-second poll timer. Each tick
 * reads disk info, and reading disk info itself attaches a ready location or detaches a missing
 * one. Attaching reads every project folder under the location root into the shared index, and
 * detaching removes that location's entries. The index and the attached list share the lock on
 * _projectInfos, while the last reported disk info per location sits under a separate lock on
 * m_DiskInfos.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Threading;

using Alrinor.Scanning.Measurement;

namespace Alrinor.Scanning.Data
{
	/// <summary>
	/// Class that implements <see cref="IFileSystemManager"/>
	/// </summary>
	public class FileSystemManager : IFileSystemManager
	{
		#region Members

		/// <summary>
		/// Project folder of each location, relative to its drive root; both keys start as null, so
		/// GetStorageLocationRoot returns null until InitDataPath sets them.
		/// </summary>
		private readonly Dictionary<StorageLocation, string> _storageLocations = new Dictionary<StorageLocation, string>();
		// All known projects with their meta-data and generated information.
		// Includes projects from all storage locations!
		private readonly Dictionary<Guid, ProjectInfo> _projectInfos = new Dictionary<Guid, ProjectInfo>();

		// All attached storage locations. 
		private readonly List<StorageLocation> _attachedLocations = new List<StorageLocation>();
		/// <summary>
		/// Last disk info reported per location; the poll timer compares against it so
		/// DiskInfoChanged fires only on a change or on the first reading.
		/// </summary>
		private readonly Dictionary<StorageLocation, DiskInfo> m_DiskInfos = new Dictionary<StorageLocation, DiskInfo>();
		/// <summary>
		/// Whether the external drive was ready at the previous poll; a change from false to true
		/// triggers a fresh write probe.
		/// </summary>
		private bool m_DiskInfoExternalAvailable;
		/// <summary>
		/// Write probe result, reused between polls while the external drive stays ready.
		/// </summary>
		private bool m_DiskInfoExternalCanWrite;
		/// <summary>
		/// Set once from EnvironmentHelper.RunsOnScanner; only when true does the external disk
		/// check search other drive letters for a medium.
		/// </summary>
		private readonly bool m_IsRuntimeEnvironment;

		#endregion

		#region ctor

		/// <summary>
		/// Default c'tor
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public FileSystemManager()
		{
            _storageLocations.Add(StorageLocation.External, null);
            _storageLocations.Add(StorageLocation.Internal, null);
            m_IsRuntimeEnvironment = EnvironmentHelper.RunsOnScanner;
            // The timer is created stopped; InitDataPath starts it with a two-second period.
            m_DiskInfoTimer = new Timer(DiskInfoTimerCallback);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        ~FileSystemManager()
        {
            // Stops the poll timer so no further tick runs against this instance.
            m_DiskInfoTimer.Dispose();
        }

		#endregion

		#region IFileSystemManager member

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetStorageLocationRoot(StorageLocation location)
        {
            // Any location other than Internal uses the external drive. Example: drive "D:\" and
            // stored folder "Data\Projects" give "D:\Data\Projects"; a null drive or a null folder
            // yields null, which AttachLocation treats as not initialized.
            string drive = location == StorageLocation.Internal ? InternalDataDrive : ExternalDataDrive;

            if (drive == null)
                return null;

            string projectPath = _storageLocations[location];

            if (projectPath == null)
                return null;

            return Path.Combine(drive, projectPath);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AttachLocation(StorageLocation location)
        {
            string projectPath;
            // The check and the add are one step under the lock, so the poll timer and a caller
            // cannot both attach the same location.
            lock (_projectInfos)
            {
                if (_attachedLocations.Contains(location))
                    return false; // Already attached

                projectPath = GetStorageLocationRoot(location);

                if (projectPath == null)
                    return false; // Project folder not initialized

                _attachedLocations.Add(location);
            }

            // Project folders are read outside the lock, so disk access does not block index
            // lookups; each loaded project goes through AttachProject, which takes the lock
            // itself.
            foreach (string projectName in P20ProjectFormat.ProjectNames(projectPath))
            {
                try
                {
                    ProjectInfo projectInfo = P20ProjectFormat.LoadProjectInfo(location, projectPath, projectName);
                    // A null result is logged and the project skipped, the same as a project that
                    // throws below.
                    if (projectInfo == null)
                    {
                        m_TraceSource.TraceEvent(TraceEventType.Warning, 0, "Project {0}.{1} could not be attached", location, projectName);
                        continue;
                    }

                    AttachProject(projectInfo);
                }
                catch (Exception ex)
                {
                    m_TraceSource.TraceEvent(TraceEventType.Warning, 0, "Project {0}.{1} could not be attached", location, projectName);
                    m_TraceSource.TraceException(ex);
                    // A project that throws is skipped like one that cannot be read, so the
                    // remaining projects of the location are still indexed.
                    continue;
                }
            }

            // GetDiskInfo re-enters AttachLocation for this location, which now returns false at
            // the already-attached check, so no loop arises. Listeners receive the disk info
            // before LocationAttached.
            OnDiskInfoChanged(location, GetDiskInfo(location));
            OnLocationAttached(location);

            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AttachProject(ProjectInfo projectToBeAttached)
        {
            if (projectToBeAttached == null)
                return;

            lock (_projectInfos)
            {
                // A project whose id is already in the index gets a new id written to its meta
                // data on disk, and the rebuilt ProjectInfo is stored instead, so both projects
                // stay listed.
                if (_projectInfos.Keys.Any(id => id == projectToBeAttached.Id)) // same id detected
                {
                    m_TraceSource.TraceEvent(TraceEventType.Information, 0, "Update id of {0}.{1} (Project with the same id is already attached)", projectToBeAttached.Location, projectToBeAttached.Name);

                    string projectPath = GetStorageLocationRoot(projectToBeAttached.Location);
                    // create new id - we just write new meta data - which overwrite the id
                    var newMetaData = this.LoadMetaData(projectToBeAttached.Location, projectPath, projectToBeAttached.Name);
                    newMetaData.UpdateProjectId();
                    this.SaveMetadata(projectPath, newMetaData);
                    // The project size is passed as a delegate over the project folder rather than
                    // as a fixed number.
                    projectToBeAttached = newMetaData.GetProjectInfo(() => P20ProjectFormat.GetProjectSize(projectPath, newMetaData.ProjectName));
                }
                else
                {
                    // A different id with the same name and location is only logged; the project
                    // is still stored under its own id below.
                    var projectAlreadyAttached = _projectInfos.Values.FirstOrDefault(c => (c.Name == projectToBeAttached.Name && c.Location == projectToBeAttached.Location));
                
                    if (projectAlreadyAttached != null)
                    {
                        m_TraceSource.TraceEvent(TraceEventType.Verbose, 0, "Project {0}.{1} already attached", projectToBeAttached.Location, projectToBeAttached.Name);
                    }
                }

                // Stores under the id the project has now, which is the new one when it was
                // renumbered above.
                _projectInfos[projectToBeAttached.Id] = projectToBeAttached;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DetachLocation(StorageLocation location, bool deleteBinaries = false)
        {
            lock (_projectInfos)
            {
                // Returning false for a location that is not attached also ends the re-entry from
                // GetDiskInfo below.
                if (!_attachedLocations.Contains(location))
                    return false; // Location not attached!
            }

            ProjectInfo[] projects;
            // Every project of the location is removed from the index; with deleteBinaries the
            // binaries under the location root are deleted while the lock is held.
            lock (_projectInfos)
            {
                projects = _projectInfos.Values.Where(p => p.Location == location).ToArray();
                foreach (ProjectInfo project in projects)
                {
                    m_TraceSource.TraceEvent(TraceEventType.Verbose, 0, "DetachLocation: Location {0} Project {1}", project.Location, project.Name);
                    _projectInfos.Remove(project.Id);
                }
                if (deleteBinaries)
                {
                    m_TraceSource.TraceEvent(TraceEventType.Verbose, 0, "DetachLocation: Location {0} Delete Binaries", location);
                    var storageLocationRoot = GetStorageLocationRoot(location);
                    P20ProjectFormat.DeleteBinaries(storageLocationRoot);
                }
            }

            lock (_projectInfos)
            {
                // The location leaves the attached list only after its projects are gone from the
                // index.
                _attachedLocations.Remove(location);
            }

            // GetDiskInfo can call DetachLocation again, which returns false now that the location
            // is no longer attached.
            OnDiskInfoChanged(location, GetDiskInfo(location));
            OnLocationDetached(location);

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public List<StorageLocation> GetAttachedLocations()
		{
			lock(_projectInfos) {
				// A copy, so the caller can enumerate it while the poll timer attaches or detaches.
				return _attachedLocations.ToList();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        public void InitDataPath(StorageLocation storageLocation, string path)
        {
            switch (storageLocation)
            {
                case StorageLocation.Internal:
                    const string errorMessage = "Path for ScannerLocation has to be rooted";
                    
                    // Internal locations must be given as absolute paths.
                    if (!Path.IsPathRooted(path)) 
                        throw new ArgumentException(errorMessage);
                    
                    // Example: "D:\Data\Projects" takes drive "D", whose Name is "D:\"; cutting
                    // off the root "D:\" (three characters) leaves "Data\Projects" as the stored
                    // folder.
                    var internalDrive = new DriveInfo(path.Substring(0, 1));
                    InternalDataDrive = internalDrive.Name;

                    var internalProjectPath = path.Substring(Path.GetPathRoot(path).Length);
                    _storageLocations[StorageLocation.Internal] = internalProjectPath;
                    break;

                case StorageLocation.External:
                    // A rooted external path fixes the drive and caches its volume label, which
                    // the poll later compares to notice a swapped medium; a relative path stores
                    // only the folder and leaves the drive to be found by the poll.
                    if (Path.IsPathRooted(path))
                    {
                        var externalDrive = new DriveInfo(path.Substring(0, 1));
                        ExternalDataDrive = externalDrive.Name;
                        ExternalVolumeLabel = externalDrive.VolumeLabel;

                        var externalProjectPath = path.Substring(Path.GetPathRoot(path).Length);
                        _storageLocations[StorageLocation.External] = externalProjectPath;
                    }
                    else
                    {
                        _storageLocations[StorageLocation.External] = path;
                    }
                    break;
                
                default:
                    throw new System.NotSupportedException();
            }

            // The poll timer may already have cached this location, so the entry is replaced.
            var diskInfo = GetDiskInfo(storageLocation);
            // Seeds the cache with the reading for the new path, so the next tick reports only
            // later changes.
            lock (m_DiskInfos)
            {
                m_DiskInfos[storageLocation] = diskInfo;
            }
            // Starts or restarts the poll, with the first tick after two seconds.
            m_DiskInfoTimer.Change(TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(2));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DiskInfo GetDiskInfo(StorageLocation location)
        {
            // Each reading also attaches or detaches the location to match the drive's state, so a
            // call here can load or drop projects and raise events.
            if (location == StorageLocation.Internal)
            {
                return GetDiskInfoInternal();
            }
            else if (location == StorageLocation.External)
            {
                return GetDiskInfoExternal();
            }
            else
            {
                throw new ArgumentException("Unknown Location");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public ProjectInfo GetProjectInfo(Guid projectId)
		{
			ProjectInfo result;
			lock(_projectInfos) {
				// Leaves result null when the id is not in the index.
				_projectInfos.TryGetValue(projectId, out result);
			}
			return result;
		}

		public event EventHandler<LocationEventArgs> LocationAttached;

		public event EventHandler<LocationEventArgs> LocationDetached;

		#region Events

		/// <summary>
		/// Fires the LocationAttached event
		/// </summary>
		/// <param name="location">The location which has been attached</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnLocationAttached(StorageLocation location)
		{
			if (LocationAttached != null)
			{
				LocationAttached(this, new LocationEventArgs(location));
			}
		}

		/// <summary>
		/// Fires the LocationDetached event
		/// </summary>
		/// <param name="location">The location which has been detached</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnLocationDetached(StorageLocation location)
		{
			if (LocationDetached != null)
			{
				LocationDetached(this, new LocationEventArgs(location));
			}
		}

		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<ProjectInfo> LoadProjectInfos()
		{
			// Each GetDiskInfo call already attaches or detaches the location; the calls below
			// repeat that and return early when the state already matches.
			DiskInfo diskInfoScanner = GetDiskInfo(StorageLocation.Internal);
			DiskInfo diskInfoExt = GetDiskInfo(StorageLocation.External);

			// Try attach storage locations in case action from the outside ("Remove open scan device")
			if(diskInfoScanner.Available) {
				AttachLocation(StorageLocation.Internal);
			} else {
				DetachLocation(StorageLocation.Internal);
			}
			if(diskInfoExt.Available) {
				AttachLocation(StorageLocation.External);
			} else {
				DetachLocation(StorageLocation.External);
			}

			lock(_projectInfos) {
				// Returns a copy of the index taken under the lock, covering projects of every
				// attached location.
				return _projectInfos.Values.ToList();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveProjectInfo(Guid projectId)
		{
			lock(_projectInfos) {
				// Removing an unknown id does nothing.
				_projectInfos.Remove(projectId);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddProjectInfo(ProjectInfo projectInfo)
		{
			lock(_projectInfos) {
				// Dictionary.Add throws ArgumentException when the id is already present;
				// UpdateProjectInfo is the call that inserts or replaces.
				_projectInfos.Add(projectInfo.Id, projectInfo);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateProjectInfo(ProjectInfo projectInfo)
		{
			lock(_projectInfos) {
				_projectInfos[projectInfo.Id] = projectInfo;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ContainsProjectInfo(Guid projectId)
		{
			lock(_projectInfos) {
				return _projectInfos.ContainsKey(projectId);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<Guid> GetProjectIds()
		{
			lock(_projectInfos) {
				// Copies the ids under the lock so the caller can enumerate them while the index
				// changes.
				return _projectInfos.Keys.ToList();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsLocationAvailable(StorageLocation location)
		{
			lock(_projectInfos) {
				// True from the moment AttachLocation adds the location until DetachLocation
				// removes it.
				return _attachedLocations.Contains(location);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<Guid> FindProjectInfos(Func<ProjectInfo, bool> predicate)
		{
			lock(_projectInfos) {
				// The query runs inside the lock; the caller gets the list of matching ids.
				return (from r in _projectInfos
						 where predicate(r.Value)
						 select r.Key).ToList();
			}
		}

		public event EventHandler<DataChangedEvent> DataChanged;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EmitDataChanged(DataChangedEvent dataChangedEvent)
		{
			// Lets other components raise DataChanged through this manager.
			OnDataChanged(dataChangedEvent);
		}

		/// <summary>
		/// Fired when a change to the disk was detected with a DiskInfoChangedEventArgs structure as an event argument.
		/// </summary>
		public event EventHandler<DiskInfoChangedEventArgs> DiskInfoChanged;
		#endregion

        /// <summary>
        /// Drive letter of the internal data location.
        /// </summary>
        internal string InternalDataDrive {[MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Drive letter of the external data location.
        /// </summary>
        internal string ExternalDataDrive {[MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Cached volume label of the external drive. Used to check that we're still dealing with the same drive.
        /// </summary>
        internal string ExternalVolumeLabel {[MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        private DiskInfo GetDiskInfoInternal()
        {
            // InternalDataDrive has to be set by InitDataPath first; DriveInfo does not accept a
            // null name.
            var driveInfoInternal = new System.IO.DriveInfo(InternalDataDrive);
            if (driveInfoInternal.IsReady)
            {
                AttachLocation(StorageLocation.Internal);

                // Write access is read from the ReadOnly attribute of the root directory, without
                // writing a file as the external check does.
                bool canWrite = (driveInfoInternal.RootDirectory.Attributes & FileAttributes.ReadOnly) == 0;

                return new DiskInfo
                {
                    Available = true,
                    BytesFree = (ulong)driveInfoInternal.AvailableFreeSpace,
                    TotalBytes = (ulong)driveInfoInternal.TotalSize,
                    CanWrite = canWrite
                };
            }
            else
            {
                // A drive that is not ready drops all internal projects from the index.
                DetachLocation(StorageLocation.Internal);

                return new DiskInfo
                {
                    Available = false,
                    BytesFree = 0,
                    TotalBytes = 0,
                    CanWrite = false
                };
            }
        }

        private DiskInfo GetDiskInfoExternal()
        {
            try
            {
                DriveInfo driveInfoExternal = null;

                // Check if external drive has been removed and invalidate current data
                if (this.ExternalDataDrive != null)
                {
                    // A drive that lost readiness or shows a different volume label is treated as
                    // removed, so its projects are dropped and the search below starts over.
                    driveInfoExternal = new System.IO.DriveInfo(this.ExternalDataDrive);
                    if (driveInfoExternal.IsReady == false || driveInfoExternal.VolumeLabel != this.ExternalVolumeLabel)
                    {
                        this.ExternalDataDrive = null;
                        this.ExternalVolumeLabel = null;
                        driveInfoExternal = null;
                        // A medium found next is probed for write access again.
                        m_DiskInfoExternalAvailable = false;

                        DetachLocation(StorageLocation.External);
                    }
                }

                // External drive unknown, check current configuration
                // If a external drive exists, the current data path shows to this drive even if it cannot be detected here
                if (driveInfoExternal == null && m_IsRuntimeEnvironment == true)
                {
                    // Drives C: to F: are skipped; the loop does not stop at the first match, so
                    // with several ready drives the last one listed becomes the external drive and
                    // its label is cached.
                    foreach (DriveInfo driveInfo in DriveInfo.GetDrives())
                    {
						if(driveInfo.Name.Equals("C:\\")  ||
							driveInfo.Name.Equals("D:\\") ||
							driveInfo.Name.Equals("E:\\") ||
							driveInfo.Name.Equals("F:\\") )
						{
							continue;
						}
                        if (driveInfo.IsReady == true)
                        {
                            driveInfoExternal = driveInfo;
                            this.ExternalDataDrive = driveInfoExternal.Name;
                            this.ExternalVolumeLabel = driveInfoExternal.VolumeLabel;
                        }
                    }
                }

                // Found external drive -> get details
                if (driveInfoExternal != null && driveInfoExternal.IsReady == true)
                {
                    // Attaching returns early once the location is attached, so steady polls do
                    // not reload projects.
                    AttachLocation(StorageLocation.External);

                    bool canWrite = m_DiskInfoExternalCanWrite;
                    // The write probe runs only when the drive changes from unavailable to ready.
                    // Later polls report the result of that probe.
                    if (driveInfoExternal.IsReady != m_DiskInfoExternalAvailable) //only check write access if driveInfo changes, otherwise let m_DiskInfoExternalAvailable cache the result
                    {
                        // Example: on the first poll after insertion the cached flag is false and
                        // the drive is ready, so the probe runs and its result is stored; the next
                        // poll sees true equal to true and reuses it.
                        canWrite = !IsExternalDriveReadOnly(driveInfoExternal.RootDirectory.ToString());
                        m_DiskInfoExternalCanWrite = canWrite;
                    }
                    m_DiskInfoExternalAvailable = driveInfoExternal.IsReady;

                    return new DiskInfo
                    {
                        Available = true,
                        BytesFree = (ulong)driveInfoExternal.AvailableFreeSpace,
                        TotalBytes = (ulong)driveInfoExternal.TotalSize,
                        CanWrite = canWrite
                    };
                }
            }
            catch (Exception ex)
            {
                // Any failure while querying drives forgets the cached drive and label and falls
                // through to the unavailable result below, which detaches the location.
                this.ExternalDataDrive = null;
                this.ExternalVolumeLabel = null;

                m_TraceSource.TraceEvent(TraceEventType.Warning, 0, "Exception in GetDiskInfoExternal ({0})", ex.Message);
            }

            // Unable to retrieve drive info
            DetachLocation(StorageLocation.External);
            // Resetting the flag makes the next ready drive be probed for write access again.
            m_DiskInfoExternalAvailable = false;

            return new DiskInfo
            {
                Available = false,
                BytesFree = 0,
                TotalBytes = 0,
                CanWrite = false
            };
        }

        /// <summary>
        /// Detect write protected media
        /// </summary>
        /// <param name="rootDirPath">Checked directory</param>
        /// <returns>True if a file cannot be written to the directory</returns>
        private bool IsExternalDriveReadOnly(string rootDirPath)
        {
            // The probe file sits directly in the root directory passed in.
            string probeFilePath = rootDirPath + "\\dummy.txt";

            try
            {
                // Creating the directory does nothing when it already exists.
                Directory.CreateDirectory(rootDirPath);
                
                FileStream fs = File.Create(probeFilePath);
                // GetBytes of an empty string gives no bytes, so the probe file stays empty;
                // creating it is the actual test.
                byte[] info = new System.Text.UTF8Encoding(true).GetBytes("");
                fs.Write(info, 0, info.Length);
                fs.Close();
            }
            catch (IOException)
            {
                // IOException and UnauthorizedAccessException count as write-protected; any other
                // exception leaves this method and is caught by GetDiskInfoExternal.
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return true;
            }
            finally
            {
                // The probe file is removed on success and on failure alike.
                if (File.Exists(probeFilePath))
                    File.Delete(probeFilePath);
            }
            return false;
        }

		/// <summary>
		/// Fires the DataChanged event
		/// </summary>
		/// <param name="dataChangedEvent">The event</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnDataChanged(DataChangedEvent dataChangedEvent)
		{
			if (DataChanged != null)
				DataChanged(this, dataChangedEvent);
		}
        /// <summary>
        /// Fires the DiskInfoChanged event.
        /// </summary>
        /// <param name="location">Storage location.</param>
        /// <param name="diskInfo">Disk information.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnDiskInfoChanged(StorageLocation location, DiskInfo diskInfo)
        {
            if (this.DiskInfoChanged != null)
            {
                var args = new DiskInfoChangedEventArgs(location, diskInfo);
                this.DiskInfoChanged(this, args);
            }
        }
        private readonly Timer m_DiskInfoTimer;
        /// <summary>
        /// Shared by all instances; warnings about unreadable projects and drive errors go to this
        /// trace source.
        /// </summary>
        private static readonly TraceSource m_TraceSource = new TraceSource("SCANSTORE");


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DiskInfoTimerCallback(Object state)
        {
          // Runs on a thread-pool thread every two seconds once InitDataPath has started the
          // timer.
          foreach (StorageLocation location in Enum.GetValues(typeof(StorageLocation)))
          {
            if (location != StorageLocation.Internal && location != StorageLocation.External) continue; // DisplayFolder has no disk
            // The reading is taken outside the lock, since GetDiskInfo may attach or detach the
            // location and raise events.
            DiskInfo diskInfo = this.GetDiskInfo(location);
            lock (m_DiskInfos)
            {
              if (m_DiskInfos.ContainsKey(location))
              {
                // Equals decides whether anything changed; DiskInfoChanged is raised while
                // m_DiskInfos is locked, so handlers finish before another tick can store its
                // reading.
                if( !m_DiskInfos[location].Equals(diskInfo))
                {
                  m_DiskInfos[location] = diskInfo;
                  OnDiskInfoChanged(location, diskInfo);
                }
              }
              else
              {
                m_DiskInfos.Add(location, diskInfo);
                this.OnDiskInfoChanged(location, diskInfo);
              }
            }
          }
        }
    }
}
