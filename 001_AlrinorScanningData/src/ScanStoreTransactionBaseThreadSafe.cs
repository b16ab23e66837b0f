/*
 * Serializes access to one IScanStoreTransactionBase by sending each data and transaction call
 * through a single ReaderWriterLockSlim and then forwarding it unchanged to the wrapped
 * implementation. Each method enters either the write lock or the read lock, calls the
 * implementation, and releases the lock in a finally block. The lock is therefore held only while
 * that one forwarded call runs. Write-locked calls exclude all others, while read-locked calls may
 * overlap each other but never a write-locked call. Subclasses supply the implementation through
 * the protected constructor and may override the virtual members using the protected Lock. Dispose
 * releases both the implementation and the lock, so the wrapper owns the instance it is given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
namespace Alrinor.Scanning.Data
{
	/// <summary>
	/// This class wraps a ScanStoreTransactionBase and makes it thread safe.
	/// Each operation is guarded by a ReaderWriterLockSlim, taken either
	/// exclusively or with read access.
	/// </summary>
	public abstract class ScanStoreTransactionBaseThreadSafe : IScanStoreTransactionBase
	{
		/// <summary>
		/// The store every call is forwarded to; disposing this wrapper also disposes it, so
		/// ownership passes to the wrapper.
		/// </summary>
		private readonly IScanStoreTransactionBase implementation;
		/// <summary>
		/// Shared by all members and exposed to subclasses so overrides can take the same lock; a
		/// ReaderWriterLockSlim made with the default constructor does not allow recursion, so a
		/// thread that already holds it and enters it again gets a LockRecursionException. That
		/// happens, for example, when an override takes the lock and then calls the base member.
		/// </summary>
		protected readonly ReaderWriterLockSlim Lock;

		// to detect redundant calls
		private bool disposed;

		/// <summary>
		/// Initializes a new instance of the ScanStoreTransactionBaseThreadSafe type.
		/// </summary>
		protected ScanStoreTransactionBaseThreadSafe( IScanStoreTransactionBase implementation )
		{
			// Not checked for null here; a null implementation only fails when a forwarded call is
			// made, and Dispose skips it.
			this.implementation = implementation;
			// Each wrapper gets its own lock, so two wrappers around the same implementation do
			// not exclude each other.
			this.Lock = new ReaderWriterLockSlim();
		}

		///<inheritdoc />
		public virtual void InsertOrUpdate( Tag tag )
		{
			try
			{
				// Write lock because this call changes stored data; it waits until every
				// read-locked call and any other write-locked call has finished.
				this.Lock.EnterWriteLock();
				this.implementation.InsertOrUpdate( tag );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual void InsertOrUpdate( Thumbnail thumbnail )
		{
			try
			{
				this.Lock.EnterWriteLock();
				this.implementation.InsertOrUpdate( thumbnail );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public void InsertOrUpdate( Guid projectId, Link link )
		{
			try
			{
				this.Lock.EnterWriteLock();
				this.implementation.InsertOrUpdate( projectId, link );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public void InsertOrUpdate( Bundle bundle )
		{
			try
			{
				this.Lock.EnterWriteLock();
				this.implementation.InsertOrUpdate( bundle );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public void InsertOrUpdate( Guid projectId, SetupPose setupPose )
		{
			try
			{
				this.Lock.EnterWriteLock();
				this.implementation.InsertOrUpdate( projectId, setupPose );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public void InsertTagBlob( Tag tag )
		{
			try
			{
				// Takes the read lock, not the write lock, so this blob insert can run at the same
				// time as other read-locked calls such as InsertThumbnailBlob, LoadLinks or
				// GetLineStream, while still being kept apart from every write-locked call.
				this.Lock.EnterReadLock();
				this.implementation.InsertTagBlob( tag );
			}
			finally
			{
				this.Lock.ExitReadLock();
			}
		}

		///<inheritdoc />
		public void InsertThumbnailBlob( Thumbnail thumbnail )
		{
			try
			{
				this.Lock.EnterReadLock();
				this.implementation.InsertThumbnailBlob( thumbnail );
			}
			finally
			{
				this.Lock.ExitReadLock();
			}
		}

		///<inheritdoc />
		public virtual EnvironmentalCorrection LoadEnvironmentalCorrection( Guid projectId )
		{
			try
			{
				// The returned object reaches the caller after the lock has been released, so
				// later use of it is not covered by this wrapper.
				this.Lock.EnterReadLock();
				return this.implementation.LoadEnvironmentalCorrection( projectId );
			}
			finally
			{
				this.Lock.ExitReadLock();
			}
		}

		#region ITransaction

		///<inheritdoc />
		public virtual bool Commit()
		{
			try
			{
				// Commit and Rollback take the write lock, so no other forwarded call of this
				// wrapper can be running while the transaction is completed or abandoned.
				this.Lock.EnterWriteLock();
				return this.implementation.Commit();
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual bool Rollback()
		{
			try
			{
				this.Lock.EnterWriteLock();
				return this.implementation.Rollback();
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		#endregion

		#region IDataAccess

		///<inheritdoc />
		public virtual Project LoadProject( Guid projectId )
		{
			try
			{
				// Although it only loads, this takes the write lock, so concurrent LoadProject
				// calls run one at a time, unlike LoadProjectInfo below, which uses the read lock.
				this.Lock.EnterWriteLock();
				return this.implementation.LoadProject( projectId );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual ProjectInfo LoadProjectInfo( Guid projectId )
		{
			try
			{
				this.Lock.EnterReadLock();
				return this.implementation.LoadProjectInfo( projectId );
			}
			finally
			{
				this.Lock.ExitReadLock();
			}
		}

		///<inheritdoc />
		public virtual Setup LoadSetup( Guid projectId, Guid setupId )
		{
			try
			{
				this.Lock.EnterWriteLock();
				return this.implementation.LoadSetup( projectId, setupId );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual IEnumerable<UserIntensityMap> LoadUserIntensityMaps( Guid projectId )
		{
			try
			{
				// The lock is released as soon as this returns; if the implementation returns a
				// lazily evaluated sequence, enumerating it later runs outside the lock.
				this.Lock.EnterWriteLock();
				return this.implementation.LoadUserIntensityMaps( projectId );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual Traverse LoadTraverse( Guid projectId, Guid traverseId )
		{
			try
			{
				this.Lock.EnterWriteLock();
				return this.implementation.LoadTraverse( projectId, traverseId );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual Point LoadPoint( Guid projectId, Guid pointId )
		{
			try
			{
				this.Lock.EnterWriteLock();
				return this.implementation.LoadPoint( projectId, pointId );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual IEnumerable<Point> LoadPoints( Guid projectId, int startIndex, int count )
		{
			try
			{
				// startIndex and count are passed on unchanged; this wrapper does no range check
				// on them.
				this.Lock.EnterWriteLock();
				return this.implementation.LoadPoints( projectId, startIndex, count );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual Result[] LoadResults( Guid projectId, Guid setupId, bool writable )
		{
			try
			{
				// The writable flag is forwarded as given; the write lock is taken whatever its
				// value.
				this.Lock.EnterWriteLock();
				return this.implementation.LoadResults( projectId, setupId, writable );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual Result LoadResult( Guid projectId, Guid resultId, bool writable = false )
		{
			try
			{
				this.Lock.EnterWriteLock();
				return this.implementation.LoadResult( projectId, resultId, writable );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual Tag[] LoadTags( Guid projectId )
		{
			try
			{
				this.Lock.EnterWriteLock();
				return this.implementation.LoadTags( projectId );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual Tag LoadTag( Guid projectId, Guid tagId )
		{
			try
			{
				this.Lock.EnterWriteLock();
				return this.implementation.LoadTag( projectId, tagId );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual Thumbnail LoadThumbnail( Guid projectId, Guid thumbnailId )
		{
			try
			{
				this.Lock.EnterWriteLock();
				return this.implementation.LoadThumbnail( projectId, thumbnailId );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public Thumbnail[] LoadThumbnails( Guid projectId )
		{
			try
			{
				this.Lock.EnterWriteLock();
				return this.implementation.LoadThumbnails( projectId );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual Activity LoadActivity( Guid projectId, Guid activityId )
		{
			try
			{
				this.Lock.EnterWriteLock();
				return this.implementation.LoadActivity( projectId, activityId );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public IEnumerable<Link> LoadLinks( Guid projectId )
		{
			try
			{
				// Read lock, like the other link, bundle and setup-pose loads, so these calls can
				// overlap one another.
				this.Lock.EnterReadLock();
				return this.implementation.LoadLinks( projectId );
			}
			finally
			{
				this.Lock.ExitReadLock();
			}
		}

		///<inheritdoc />
		public Link LoadLink( Guid projectId, Guid fromSetupId, Guid toSetupId )
		{
			try
			{
				this.Lock.EnterReadLock();
				return this.implementation.LoadLink( projectId, fromSetupId, toSetupId );
			}
			finally
			{
				this.Lock.ExitReadLock();
			}
		}

		///<inheritdoc />
		public Bundle LoadBundle( Guid projectId, Guid bundleId )
		{
			try
			{
				this.Lock.EnterReadLock();
				return this.implementation.LoadBundle( projectId, bundleId );
			}
			finally
			{
				this.Lock.ExitReadLock();
			}
		}

		///<inheritdoc />
		public IEnumerable<Bundle> LoadBundles( Guid projectId )
		{
			try
			{
				this.Lock.EnterReadLock();
				return this.implementation.LoadBundles( projectId );
			}
			finally
			{
				this.Lock.ExitReadLock();
			}
		}

		///<inheritdoc />
		public SetupPose LoadSetupPose( Guid projectId, Guid setupId )
		{
			try
			{
				this.Lock.EnterReadLock();
				return this.implementation.LoadSetupPose( projectId, setupId );
			}
			finally
			{
				this.Lock.ExitReadLock();
			}
		}

		///<inheritdoc />
		public virtual BlobSliceData[] GetBlobSlices( Guid projectId )
		{
			try
			{
				this.Lock.EnterWriteLock();
				return this.implementation.GetBlobSlices( projectId );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual BlobData GetBlobData( Guid projectId, Guid blobId, int offset, int blockSize )
		{
			try
			{
				// offset and blockSize pass through unchanged; any range handling is left to the
				// implementation.
				this.Lock.EnterWriteLock();
				return this.implementation.GetBlobData( projectId, blobId, offset, blockSize );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual Stream GetBlobSliceStream( Guid projectId, Guid blobSliceId, bool readOnly )
		{
			try
			{
				// The stream is returned after the lock is released, so reading, writing and
				// disposing it all happen without this wrapper's lock; readOnly is passed through
				// unchanged.
				this.Lock.EnterWriteLock();
				return this.implementation.GetBlobSliceStream( projectId, blobSliceId, readOnly );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual Guid OpenScanBlob( Guid projectId, Guid resultId )
		{
			try
			{
				// Returns a Guid, and GetLineStream and CloseScanBlob each take a Guid blob
				// handle. Opening and closing take the write lock while reading lines takes the
				// read lock, so several threads may read lines at once but not while a blob is
				// being opened or closed.
				this.Lock.EnterWriteLock();
				return this.implementation.OpenScanBlob( projectId, resultId );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual Stream GetLineStream( Guid blobHandle, int lineNumber )
		{
			try
			{
				// Read lock, so several GetLineStream calls may run at once; the returned stream
				// is used after the lock has been released.
				this.Lock.EnterReadLock();
				return this.implementation.GetLineStream( blobHandle, lineNumber );
			}
			finally
			{
				this.Lock.ExitReadLock();
			}
		}

		///<inheritdoc />
		public virtual void CloseScanBlob( Guid blobHandle )
		{
			try
			{
				this.Lock.EnterWriteLock();
				this.implementation.CloseScanBlob( blobHandle );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual ScanBlobDecoderCache CreateScanBlobCache( Guid projectId, Guid resultId, int dataIndex = -1, short pass = 0 )
		{
			try
			{
				// dataIndex and pass are forwarded as given, so the defaults -1 and 0 reach the
				// implementation when the caller omits them.
				this.Lock.EnterWriteLock();
				return this.implementation.CreateScanBlobCache( projectId, resultId, dataIndex, pass );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual void DeleteProject( Guid projectId, bool deleteUnusedCoordinates )
		{
			try
			{
				// deleteUnusedCoordinates is forwarded unchanged; this wrapper adds no cascading
				// of its own.
				this.Lock.EnterWriteLock();
				this.implementation.DeleteProject( projectId, deleteUnusedCoordinates );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual void DeleteSetup( Guid projectId, Guid setupId, bool deleteUnusedCoordinates )
		{
			try
			{
				this.Lock.EnterWriteLock();
				this.implementation.DeleteSetup( projectId, setupId, deleteUnusedCoordinates );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual void DeletePoint( Point point, bool deleteUnusedCoordinates )
		{
			try
			{
				this.Lock.EnterWriteLock();
				this.implementation.DeletePoint( point, deleteUnusedCoordinates );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual void DeleteResult( Guid projectId, Guid resultId, bool deleteUnusedCoordinates )
		{
			try
			{
				this.Lock.EnterWriteLock();
				this.implementation.DeleteResult( projectId, resultId, deleteUnusedCoordinates );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual void DeleteTraverse( Guid projectId, Guid traverseId )
		{
			try
			{
				this.Lock.EnterWriteLock();
				this.implementation.DeleteTraverse( projectId, traverseId );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual void DeleteUserIntensityMap( Guid projectId, Guid userIntensityMapId )
		{
			try
			{
				this.Lock.EnterWriteLock();
				this.implementation.DeleteUserIntensityMap( projectId, userIntensityMapId );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public void DeleteSetupPose( Guid projectId, Guid setupId )
		{
			try
			{
				this.Lock.EnterWriteLock();
				this.implementation.DeleteSetupPose( projectId, setupId );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual void InsertOrUpdate( Project project )
		{
			try
			{
				this.Lock.EnterWriteLock();
				this.implementation.InsertOrUpdate( project );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual void InsertOrUpdate( Setup setup )
		{
			try
			{
				this.Lock.EnterWriteLock();
				this.implementation.InsertOrUpdate( setup );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual void InsertOrUpdate( Point point )
		{
			try
			{
				this.Lock.EnterWriteLock();
				this.implementation.InsertOrUpdate( point );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual void InsertOrUpdate( Guid projectId, ActivityGroup activityGroup )
		{
			try
			{
				this.Lock.EnterWriteLock();
				this.implementation.InsertOrUpdate( projectId, activityGroup );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual void InsertOrUpdate( Result result )
		{
			try
			{
				this.Lock.EnterWriteLock();
				this.implementation.InsertOrUpdate( result );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual void InsertOrUpdate( Traverse traverse )
		{
			try
			{
				this.Lock.EnterWriteLock();
				this.implementation.InsertOrUpdate( traverse );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual void InsertOrUpdate( Guid projectId, UserIntensityMap userIntensityMap )
		{
			try
			{
				this.Lock.EnterWriteLock();
				this.implementation.InsertOrUpdate( projectId, userIntensityMap );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual void InsertOrUpdate( Guid projectId, EnvironmentalCorrection environmentalCorrection )
		{
			try
			{
				this.Lock.EnterWriteLock();
				this.implementation.InsertOrUpdate( projectId, environmentalCorrection );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual void DeleteTag( Guid projectId, Guid tagId )
		{
			try
			{
				this.Lock.EnterWriteLock();
				this.implementation.DeleteTag( projectId, tagId );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual void DeleteThumbnail( Guid projectId, Guid thumbnailId )
		{
			try
			{
				this.Lock.EnterWriteLock();
				this.implementation.DeleteThumbnail( projectId, thumbnailId );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public void DeleteLink( Guid projectId, Guid fromSetupId, Guid toSetupId )
		{
			try
			{
				this.Lock.EnterWriteLock();
				this.implementation.DeleteLink( projectId, fromSetupId, toSetupId );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public void DeleteBundle( Guid projectId, Guid bundleId )
		{
			try
			{
				this.Lock.EnterWriteLock();
				this.implementation.DeleteBundle( projectId, bundleId );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		///<inheritdoc />
		public virtual Backsight[] GetBacksights( Guid projectId, Guid setupId )
		{
			try
			{
				// Write lock, like most loads in this region, so GetBacksights waits for every
				// read-locked call to finish.
				this.Lock.EnterWriteLock();
				return this.implementation.GetBacksights( projectId, setupId );
			}
			finally
			{
				this.Lock.ExitWriteLock();
			}
		}

		#endregion

		///<inheritdoc />
		protected virtual void Dispose( bool disposing )
		{
			// The flag makes repeated calls no-ops, so the implementation and the lock are
			// disposed at most once.
			if( this.disposed ) return;

			// Managed objects are released only when called from Dispose(); with disposing false
			// they are left alone and only the flag is set.
			if( disposing )
			{
				// The implementation is disposed before the lock; after this, any forwarded call
				// fails when it tries to enter the disposed lock, which ReaderWriterLockSlim
				// reports with ObjectDisposedException.
				if( this.implementation != null ) this.implementation.Dispose();
				if( this.Lock != null ) this.Lock.Dispose();
			}

			// Set even when disposing is false, so a later Dispose() will not release the managed
			// objects.
			this.disposed = true;
		}

		///<inheritdoc />
		public void Dispose()
		{
			this.Dispose( true );
			// Tells the garbage collector not to run a finalizer for this object, since its
			// resources have already been released.
			GC.SuppressFinalize( this );
		}
	}
}
