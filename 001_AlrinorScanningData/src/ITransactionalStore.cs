using System;
using System.Collections.Generic;

namespace Alrinor.Scanning.Data
{
	/// <summary>
	/// Data event argument indicating an update to the underlying scan store.
	/// This event may be signalled by a call to commit or rollback a scan store
	/// transaction.
	/// </summary>
	public class DataChangedEvent : EventArgs
	{
		public DataChangedEvent(Guid transactionId, Guid projectId, DataChange changeType)
		{
			TransactionId = transactionId;
			ProjectId = projectId;
			ChangeType = changeType;
		}

		/// <summary>
		/// The transaction that made the change.
		/// </summary>
		public Guid TransactionId { get; private set; }

		public Guid ProjectId { get; private set; }

		public DataChange ChangeType { get; private set; }
	}

	/// <summary>
	/// Basic interface to be implemented by transactional data access objects.
	/// </summary>
	public interface ITransactionalStore
	{
		/// <summary>
		/// Starts a scan store transaction. The returned handle may be used to read
		/// and optionally update the underlying scan store.
		/// </summary>
		/// <returns>A transaction handle</returns>
		IScanStoreTransaction BeginTransaction();

		/// <summary>
		/// Event signalled whenever a scan store transaction commmits or rolls back. The
		/// DataChanged event may also be signalled by the store itself.
		/// </summary>
		event EventHandler<DataChangedEvent> DataChanged;

		/// <summary>
		/// Get the ID guid for all stored projects
		/// </summary>
		/// <returns>IEnumerable of project IDs</returns>
		IEnumerable<Guid> LoadProjectIds();
	}
}
