using System.Linq.Expressions;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Query;

namespace GalmeRo.Common.Infrastructure;

/// <summary>
/// Unit of work handed to IMasterDatabaseFactory.RunInTransaction*: one database session with an
/// open transaction. Nothing is saved until CommitAsync. Implemented by the master DbContext, so
/// Set, Update, Remove and RemoveRange keep DbContext's own signatures.
/// </summary>
public interface IMasterDataBase
{
    /// <summary>
    /// Switches off the permission check on save for this session.
    /// </summary>
    bool SkipPermissionCheckInterceptor { get; set; }

    DbSet<ConnectedHost> ConnectedHosts { get; }

    DbSet<TEntity> Set<TEntity>() where TEntity : class;

    /// <summary>
    /// Resolves a service of the session (e.g. IHistoryRepository).
    /// </summary>
    TService GetRepository<TService>() where TService : class;

    Task<TEntity?> GetByIdAsync<TEntity>(long id, QueryInclude<TEntity>? thenInclude = null, CancellationToken cancellationToken = default)
        where TEntity : class, IEntity;

    Task<TEntity> GetByIdOrThrowAsync<TEntity>(long id, QueryInclude<TEntity>? thenInclude = null, CancellationToken cancellationToken = default)
        where TEntity : class, IEntity;

    Task<TEntity?> FindAsync<TEntity>(Expression<Func<TEntity, bool>> predicate, QueryInclude<TEntity>? include = null)
        where TEntity : class;

    Task<TEntity?> FindAsync<TEntity>(Expression<Func<TEntity, bool>> predicate, Func<IQueryable<TEntity>, IIncludableQueryable<TEntity, object>> include)
        where TEntity : class;

    Task<TEntity> FindOrThrowAsync<TEntity>(Expression<Func<TEntity, bool>> predicate, QueryInclude<TEntity>? include = null)
        where TEntity : class;

    IQueryable<TEntity> FindAll<TEntity>(Expression<Func<TEntity, bool>>? predicate = null, QueryInclude<TEntity>? include = null)
        where TEntity : class;

    IQueryable<TEntity> FindAll<TEntity>(Expression<Func<TEntity, bool>> predicate, Func<IQueryable<TEntity>, IIncludableQueryable<TEntity, object>> include)
        where TEntity : class;

    IQueryable<TEntity> FindAll<TEntity>(Func<IQueryable<TEntity>, IIncludableQueryable<TEntity, object>> include)
        where TEntity : class;

    IQueryable<TEntity> Query<TEntity>(Func<IQueryable<TEntity>, IQueryable<TEntity>> query) where TEntity : class;

    Task<TResponse> QueryAsync<TEntity, TResponse>(Func<IQueryable<TEntity>, Task<TResponse>> func) where TEntity : class;

    Task<bool> AnyAsync<TEntity>(Expression<Func<TEntity, bool>> predicate) where TEntity : class;

    Task<int> CountAsync<TEntity>(Expression<Func<TEntity, bool>> predicate, IMasterUser? customUser = null, CancellationToken cancellationToken = default)
        where TEntity : class, IEntity;

    TEntity Insert<TEntity>(TEntity entity) where TEntity : class;

    void InsertRange<TEntity>(IEnumerable<TEntity> entities) where TEntity : class;

    EntityEntry<TEntity> Update<TEntity>(TEntity entity) where TEntity : class;

    EntityEntry<TEntity> Remove<TEntity>(TEntity entity) where TEntity : class;

    Task RemoveAsync<TEntity>(TEntity entity) where TEntity : class;

    void RemoveRange(IEnumerable<object> entities);

    /// <summary>
    /// Deletes in the database the rows the query selects, without loading them.
    /// </summary>
    Task<int> ExecuteDeleteAsync<TEntity>(Func<IQueryable<TEntity>, IQueryable<TEntity>> query) where TEntity : class;

    /// <summary>
    /// Runs the IRawSqlQuery&lt;TParams&gt; registered for the current SQL provider.
    /// </summary>
    Task ExecuteSqlRawQueryAsync<TParams>(TParams parameters) where TParams : IRawSqlQueryParametersObject;

    /// <summary>
    /// Saves the changes and commits the transaction.
    /// </summary>
    Task CommitAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Saves the changes; the transaction stays open.
    /// </summary>
    Task SaveChangesWithoutTransactionCommitAsync();
}
