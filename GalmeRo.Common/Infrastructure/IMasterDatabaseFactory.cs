/*
 * Declares the entry point through which business code reaches the master database without holding
 * a session itself. Reads come as lookups by id, single-result and list queries built by callbacks
 * over an IQueryable, counts, existence checks, custom query providers and streamed results.
 * Writes go through the RunInTransaction methods, whose callback receives an IMasterDataBase.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure.CustomQueries;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Infrastructure;

/// <summary>
/// Data-access entry point: each call opens its own database session, applies the user's security
/// filter and disposes the session before returning (streamed methods when enumeration ends).
/// A null customUser means the session's own user.
/// </summary>
public interface IMasterDatabaseFactory
{
    /// <summary>
    /// Returns null when no visible row has this id. GetByIdOrThrowAsync below throws instead.
    /// </summary>
    Task<TEntity?> GetByIdAsync<TEntity>(long id, QueryInclude<TEntity>? include = null, IMasterUser? customUser = null, CancellationToken cancellationToken = default)
        where TEntity : class, IEntity;

    Task<TEntity> GetByIdOrThrowAsync<TEntity>(long id, QueryInclude<TEntity>? include = null, IMasterUser? customUser = null, CancellationToken cancellationToken = default)
        where TEntity : class, IEntity;

    /// <summary>
    /// The callback receives the query and takes the single result itself, for example with
    /// FirstOrDefaultAsync.
    /// </summary>
    Task<TEntity?> QuerySingleAsync<TEntity>(Func<IQueryable<TEntity>, Task<TEntity?>> predicate, QueryInclude<TEntity>? include = null, IMasterUser? customUser = null)
        where TEntity : class, IEntity;

    /// <summary>
    /// Returns a projected value of type TValue instead of the entity.
    /// </summary>
    Task<TValue?> QuerySingleAsync<TEntity, TValue>(Func<IQueryable<TEntity>, Task<TValue?>> predicate,
        QueryInclude<TEntity>? include = null, IMasterUser? customUser = null) where TEntity : class, IEntity;

    Task<TEntity> QuerySingleOrThrowAsync<TEntity>(Func<IQueryable<TEntity>, Task<TEntity>> predicate,
        QueryInclude<TEntity>? include = null, IMasterUser? customUser = null) where TEntity : class, IEntity;

    /// <summary>
    /// The callback must materialise the list, because the session is disposed before the result is
    /// returned.
    /// </summary>
    Task<IEnumerable<TEntity>> QueryAsync<TEntity>(Func<IQueryable<TEntity>, Task<IEnumerable<TEntity>>> predicate, QueryInclude<TEntity>? include = null, IMasterUser? customUser = null)
        where TEntity : class, IEntity;

    Task<IEnumerable<TResultEntity>> QueryAsync<TEntity, TResultEntity>(Func<IQueryable<TEntity>, Task<IEnumerable<TResultEntity>>> predicate, QueryInclude<TEntity>? include = null, IMasterUser? customUser = null)
        where TEntity : class, IEntity;

    /// <summary>
    /// The general form, for any response the callback computes from the query.
    /// </summary>
    Task<TResponse> QueryAsync<TEntity, TResponse>(Func<IQueryable<TEntity>, Task<TResponse>> func, QueryInclude<TEntity>? include = null, IMasterUser? customUser = null)
        where TEntity : class, IEntity;

    Task<int> CountAsync<TEntity>(Expression<Func<TEntity, bool>> predicate, IMasterUser? customUser = null, CancellationToken cancellationToken = default)
        where TEntity : class, IEntity;

    /// <summary>
    /// True when at least one visible row matches the predicate.
    /// </summary>
    Task<bool> HasAnyAsync<TEntity>(Expression<Func<TEntity, bool>> predicate,
        IMasterUser? customUser = null, CancellationToken cancellationToken = default)
        where TEntity : class, IEntity;

    /// <summary>
    /// Opens a transaction; func must commit through the database it receives.
    /// </summary>
    Task<TResponse> RunInTransactionAsync<TResponse>(Func<IMasterDataBase, Task<TResponse>> func, IMasterUser? customUser = null);

    /// <summary>
    /// The overload for callbacks that return no value.
    /// </summary>
    Task RunInTransactionAsync(Func<IMasterDataBase, Task> func, IMasterUser? customUser = null);

    Task RunInTransactionSkipPermissionAsync(Func<IMasterDataBase, Task> func, IMasterUser? customUser = null);

    Task<TResponse> RunInTransactionSkipPermissionAsync<TResponse>(Func<IMasterDataBase, Task<TResponse>> func, IMasterUser? customUser = null);

    /// <summary>
    /// Runs func against the custom query provider for TQueryModel within one session.
    /// </summary>
    Task<TResponse> RunCustomQueryAsync<TQueryModel, TResponse>(
        Func<ICustomDataQueryProvider<TQueryModel>, Task<TResponse>> func, IMasterUser? customUser = null)
        where TQueryModel : class;

    /// <summary>
    /// Reports whether a connection to the database can be made.
    /// </summary>
    bool CanConnect();

    /// <summary>
    /// The session stays open while the caller enumerates. It is released only when enumeration
    /// ends, so the sequence should be read to the end or its enumerator disposed.
    /// </summary>
    IAsyncEnumerable<TResponse> StreamCustomQueryAsync<TQueryModel, TResponse>(
        Func<ICustomDataQueryProvider<TQueryModel>, Task<IAsyncEnumerable<TResponse>>> queryBuilder,
        IMasterUser? customUser = null)
        where TQueryModel : class;

    /// <summary>
    /// The same as above, for a builder that returns the sequence directly instead of through a
    /// task.
    /// </summary>
    IAsyncEnumerable<TResponse> StreamCustomQueryAsync<TQueryModel, TResponse>(
        Func<ICustomDataQueryProvider<TQueryModel>, IAsyncEnumerable<TResponse>> queryBuilder,
        IMasterUser? customUser = null)
        where TQueryModel : class;

    /// <summary>
    /// Streams from TEntity with the include applied, and the builder chooses the projected
    /// TResponse items.
    /// </summary>
    IAsyncEnumerable<TResponse> StreamQueryAsync<TEntity, TResponse>(
        Func<IQueryable<TEntity>, IAsyncEnumerable<TResponse>> queryBuilder,
        QueryInclude<TEntity>? include = null,
        IMasterUser? customUser = null)
        where TEntity : class, IEntity;
}
