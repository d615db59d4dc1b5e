using System.Data.Common;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;

namespace GalmeRo.Infrastructure.Data;

/// <summary>
/// Provides transaction-safe database operation extensions for EF Core DatabaseFacade.
/// </summary>
/// <remarks>
/// <para>
/// Wraps DatabaseFacade.BeginTransactionAsync to be a NO-OP when a TransactionScope is already in progress.
/// This prevents conflicts when promotion flows call operations that internally create transactions.
/// </para>
/// <para>
/// Related documentation:
/// https://learn.microsoft.com/en-us/dotnet/framework/data/transactions/implementing-an-implicit-transaction-using-transaction-scope#ado-net-and-transactionscope-automatic-enlistment
/// </para>
/// </remarks>
public static class DatabaseFacadeExtensions
{
	/// <summary>
	/// Begins a new transaction for the underlying database or returns a no-op if a
	/// TransactionScope is currently in progress.
	///
	/// This prevents creating nested DB transactions while an ambient System.Transactions.Transaction
	/// is active (which would result in "This TransactionScope is already complete" errors).
	/// </summary>
	public static Task<IDbContextTransaction> BeginTransactionSafeAsync(
		this DatabaseFacade db,
		CancellationToken cancellationToken = default)
	{
		// An ambient System.Transactions transaction already governs the connection, so opening
		// another here would conflict with it.
		if (System.Transactions.Transaction.Current != null)
			return NoopTransactionTask;

		return db.BeginTransactionAsync(cancellationToken);
	}

	/// <summary>
	/// One shared instance is enough because the no-op transaction holds no state.
	/// </summary>
	static readonly Task<IDbContextTransaction> NoopTransactionTask =
		Task.FromResult<IDbContextTransaction>(new NoopTransaction());

	/// <summary>
	/// Every member does nothing, so callers can use the same commit, rollback and dispose pattern
	/// either way; the outer scope alone decides whether work commits. TransactionId is always
	/// Guid.Empty.
	/// </summary>
	class NoopTransaction : IDbContextTransaction
	{
		public void Dispose() { }
		public ValueTask DisposeAsync() => ValueTask.CompletedTask;
		public void Commit() { }
		public Task CommitAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;
		public void Rollback() { }
		public Task RollbackAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;
		public Guid TransactionId => Guid.Empty;
	}
}
