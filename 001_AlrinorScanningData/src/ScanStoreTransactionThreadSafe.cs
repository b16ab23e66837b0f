/*
 * Wraps another transaction and passes it to the base class, which supplies the shared Lock. Each
 * query here enters the read lock, forwards the call to the wrapped transaction, and releases the
 * lock in a finally block. Id is forwarded without taking the lock.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Alrinor.Scanning.Data
{
    /// <summary>
    /// Provides a transaction instance whose reads are guarded by a read lock.
    /// </summary>
    public class ScanStoreTransactionThreadSafe : ScanStoreTransactionBaseThreadSafe, IScanStoreTransaction
    {
        private readonly IScanStoreTransaction _implementation;


        public ScanStoreTransactionThreadSafe(IScanStoreTransaction implementation)
            : base(implementation)
        {
            _implementation = implementation;
        }

        #region IScanStoreTransaction Members

        public Guid Id
        {
            get
            {
                // Read without the lock, straight from the wrapped transaction.
                return _implementation.Id;
            }
        }

        /// <summary>
        /// The predicate runs inside the wrapped call, so it executes while the read lock is held.
        /// </summary>
        public bool ExistProject(Func<ProjectInfo, bool> predicate)
        {
            try
            {
                Lock.EnterReadLock();

                return _implementation.ExistProject(predicate);
            }
            finally
            {
                // Released in finally, so the lock is freed whether the forwarded call returns or
                // throws.
                Lock.ExitReadLock();
            }
        }

        public TraverseSetup LoadTraverseSetup(Guid projectId, Guid setupId)
        {
            try
            {
                Lock.EnterReadLock();

                return _implementation.LoadTraverseSetup(projectId, setupId);
            }
            finally
            {
                Lock.ExitReadLock();
            }
        }

        public bool IsLocationAvailable(StorageLocation location)
        {
            try
            {
                Lock.EnterReadLock();

                return _implementation.IsLocationAvailable(location);
            }
            finally
            {
                Lock.ExitReadLock();
            }
        }

        #endregion

   
    }
}
