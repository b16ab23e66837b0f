/*
 * Declares the operations of one scan store transaction, which is disposable and ends with Commit
 * or Rollback. In between, callers load, delete, and insert or update project data by Guid. Most
 * members take the owning projectId first, so lookups and writes are scoped to one project. Scan
 * blob lines are read through a handle: the Guid returned by OpenScanBlob is passed to
 * GetLineStream and then to CloseScanBlob.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;

namespace Alrinor.Scanning.Data
{
	/// <summary>
	/// Base interface of read and write transactional scan store implementations.
	/// Provides common query methods used for read-only and read/write transactions.
	/// </summary>
	public interface IScanStoreTransactionBase : IDisposable
	{
		bool Commit();
		bool Rollback();

		Project LoadProject(Guid projectId);
		ProjectInfo LoadProjectInfo(Guid projectId);
		Setup LoadSetup(Guid projectId, Guid setupId);
		Backsight[] GetBacksights(Guid projectId, Guid setupId);
		Point LoadPoint(Guid projectId, Guid pointId);
		Traverse LoadTraverse(Guid projectId, Guid traverseId);
		IEnumerable<UserIntensityMap> LoadUserIntensityMaps(Guid projectId);
		/// <summary>
		/// Returns a window of a project's points selected by startIndex and count, so points can
		/// be read page by page.
		/// </summary>
		IEnumerable<Point> LoadPoints(Guid projectId, int startIndex, int count);
		/// <summary>
		/// writable, spelled writeable on LoadResult, defaults to false, so callers get the
		/// non-writable form unless they ask for it.
		/// </summary>
		Result[] LoadResults(Guid projectId, Guid setupId, bool writable = false);
		Result LoadResult(Guid projectId, Guid resultId, bool writeable = false);
		Tag[] LoadTags(Guid projectId);
		Tag LoadTag(Guid projectId, Guid tagId);
		
		Activity LoadActivity(Guid projectId, Guid activityId);
		IEnumerable<Link> LoadLinks(Guid projectId);
		Link LoadLink(Guid projectId, Guid fromSetupId, Guid toSetupId);

		Bundle LoadBundle(Guid projectId, Guid bundleId);
		IEnumerable<Bundle> LoadBundles(Guid projectId);

		SetupPose LoadSetupPose(Guid projectId, Guid setupId);
		Thumbnail LoadThumbnail(Guid projectId, Guid thumbnailId);
		Thumbnail[] LoadThumbnails(Guid projectId);

		BlobSliceData[] GetBlobSlices(Guid projectId);
		/// <summary>
		/// Reads one block of a blob, chosen by offset and blockSize, per call.
		/// </summary>
		BlobData GetBlobData(Guid projectId, Guid blobId, int offset, int blockSize);
		Stream GetBlobSliceStream(Guid projectId, Guid blobSliceId, bool readOnly);

		Guid OpenScanBlob(Guid projectId, Guid resultId);
		Stream GetLineStream(Guid blobHandle, int lineNumber);
		void CloseScanBlob(Guid blobHandle);

		/// <summary>
		/// When the caller omits them, dataIndex is -1 and pass is 0.
		/// </summary>
		ScanBlobDecoderCache CreateScanBlobCache(Guid projectId, Guid resultId, int dataIndex = -1, short pass = 0);


		/// <summary>
		/// Only the project, setup, point and result deletes take deleteUnusedCoordinates.
		/// </summary>
		void DeleteProject(Guid projectId, bool deleteUnusedCoordinates);
		void DeleteSetup(Guid projectId, Guid setupId, bool deleteUnusedCoordinates);
		void DeletePoint(Point point, bool deleteUnusedCoordinates);
		void DeleteResult(Guid projectId, Guid resultId, bool deleteUnusedCoordinates);
		void DeleteTraverse(Guid projectId, Guid traverseId);
		void DeleteUserIntensityMap(Guid projectId, Guid userIntensityMapId);
		void DeleteTag(Guid projectId, Guid tagId);
		void DeleteLink(Guid projectId, Guid fromSetupId, Guid toSetupId);
		void DeleteBundle(Guid projectId, Guid bundleId);
		void DeleteSetupPose(Guid projectId, Guid setupId);
		void DeleteThumbnail(Guid projectId, Guid thumbnailId);

		/// <summary>
		/// The overloads for activity groups, user intensity maps, environmental corrections, links
		/// and setup poses take projectId as a separate argument.
		/// </summary>
		void InsertOrUpdate(Project project);
		void InsertOrUpdate(Setup setup);
		void InsertOrUpdate(Point point);
		void InsertOrUpdate(Guid projectId, ActivityGroup activityGroup);
		void InsertOrUpdate(Result result);
		void InsertOrUpdate(Traverse traverse);
		void InsertOrUpdate(Guid projectId, UserIntensityMap userIntensityMap);
		void InsertOrUpdate(Guid projectId, EnvironmentalCorrection environmentalCorrection);
		void InsertOrUpdate(Tag tag);
		void InsertOrUpdate(Guid projectId, Link link);
		void InsertOrUpdate(Bundle bundle);
		void InsertOrUpdate(Guid projectId, SetupPose setupPose);
		void InsertOrUpdate(Thumbnail thumbnail);
		/// <summary>
		/// Tags and thumbnails are written by InsertOrUpdate and also have their own blob inserts.
		/// </summary>
		void InsertTagBlob(Tag tag);
		void InsertThumbnailBlob(Thumbnail thumbnail);
		EnvironmentalCorrection LoadEnvironmentalCorrection(Guid projectId);
	}
}
