/*
 * Serves the store's reads and one write over the IScanStore contract, and each operation hands
 * straight on to the IScanStoreImpl given to the constructor. The service runs as a single
 * instance with concurrent calls allowed, so every caller shares that one store. Stream reads turn
 * a null from the store into a NotFound fault built by Missing. Update writes a result and commits
 * it at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;

namespace Alrinor.Scanning.Data
{
    /// <summary>
    /// default implementation of IScanStore: answers every read from the store it is given.
    /// Previews, reports, traverse stations and lines are in ScanStoreService.Views.cs.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public partial class ScanStoreService : IScanStore, IScanStoreHttp
    {
        /// <summary>
        /// The one store behind every operation; concurrent calls all reach it through this field.
        /// </summary>
        private readonly IScanStoreImpl scanStoreImpl;

        public ScanStoreService(IScanStoreImpl scanStoreImpl)
        {
            this.scanStoreImpl = scanStoreImpl;
        }

        public IEnumerable<ProjectInfo> GetProjects()
        {
            // This is the same call the server makes at start-up to index the data folder, and it
            // runs again on each GetProjects.
            return this.scanStoreImpl.LoadProjectInfos();
        }

        public ProjectInfo GetProjectInfo(Guid projectId)
        {
            return this.scanStoreImpl.GetProjectInfo(projectId);
        }

        public Project GetProject(Guid projectId)
        {
            return this.scanStoreImpl.LoadProject(projectId);
        }

        public Setup GetSetup(Guid projectId, Guid setupId)
        {
            return this.scanStoreImpl.LoadSetup(projectId, setupId);
        }

        public Result[] GetResults(Guid projectId, Guid setupId)
        {
            return this.scanStoreImpl.LoadResults(projectId, setupId, false);
        }

        public Activity GetActivity(Guid projectId, Guid activityId)
        {
            return this.scanStoreImpl.LoadActivity(projectId, activityId);
        }

        public Thumbnail GetThumbnail(Guid projectId, Guid thumbnailId)
        {
            return this.scanStoreImpl.LoadThumbnail(projectId, thumbnailId);
        }

        public IEnumerable<UserIntensityMap> GetUserIntensityMaps(Guid projectId)
        {
            return this.scanStoreImpl.LoadUserIntensityMaps(projectId);
        }

        public BlobSliceData[] GetBlobSlices(Guid projectId)
        {
            return this.scanStoreImpl.GetBlobSlices(projectId);
        }

        /// <summary>
        /// Guid.Empty gives the project file itself; a missing blob is a fault, because a
        /// streamed reply cannot be null.
        /// </summary>
        public Stream GetBlobSliceStream(Guid projectId, Guid blobSliceId)
        {
            // The preview code also passes true when it only reads a blob; SetupThumbnail passes
            // false and then writes to the stream.
            var stream = this.scanStoreImpl.GetBlobSliceStream(projectId, blobSliceId, true);
            if (stream == null)
            {
                throw Missing(string.Format("Blob {0} of project {1} does not exist", blobSliceId, projectId));
            }
            return stream;
        }

        public Stream GetFileStream(string relativePath)
        {
            var stream = this.scanStoreImpl.GetFileStream(relativePath);
            if (stream == null)
            {
                throw Missing(string.Format("File {0} does not exist", relativePath));
            }
            return stream;
        }

        public void Update(Result result)
        {
            // The commit follows directly, so each Update stands alone; SetupThumbnail instead
            // leaves committing to its caller.
            this.scanStoreImpl.InsertOrUpdate(result);
            this.scanStoreImpl.Commit();
        }

        /// <summary>
        /// This returns the fault rather than throwing it, so call sites write throw Missing(...);
        /// the NotFound type sets these apart from GetLines' NotAuthorized fault.
        /// </summary>
        private static FaultException<ScanStoreFault> Missing(string message)
        {
            return new FaultException<ScanStoreFault>(new ScanStoreFault { Type = ScanStoreFaultType.NotFound }, message);
        }
    }
}
