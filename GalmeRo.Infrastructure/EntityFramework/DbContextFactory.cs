/*
 * Runs each read, transaction, custom query or maintenance call on its own MasterDbContextBase,
 * which it gets from the injected provider for an optional custom user and disposes before the
 * call ends. Entity reads go through GetEntitySet, which sets the context to no-tracking, filters
 * the set with ToSecureQuery for the user and feature manager, and expands it with the entity
 * selector's graph. The caller's delegate then runs on that query. When a lookup finds nothing,
 * the id or single-item reads repeat the query as SystemMasterUser to tell a hidden row
 * (NotAuthorizedException) from a missing one. The streaming methods are async iterators that keep
 * their context open until the caller stops enumerating.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Common;
using GalmeRo.Common.Exceptions;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.CustomQueries;
using GalmeRo.Common.Infrastructure.Exceptions;
using GalmeRo.Common.Models.Interfaces;
using GalmeRo.Infrastructure.Data;
using System.Runtime.CompilerServices;
using System.Data;
using Microsoft.FeatureManagement;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;

namespace GalmeRo.Infrastructure.EntityFramework
{
    /// <summary>
    /// No context is kept in a field. Each method creates, uses and disposes its own, so calls
    /// share only the two injected services.
    /// </summary>
    public sealed class DbContextFactory : IMasterDatabaseFactory, IMasterDbManager
    {
        private readonly IDbContextProvider _dbContextProvider;
        private readonly IFeatureManager _featureManager;

        public DbContextFactory(IDbContextProvider dbContextProvider, IFeatureManager featureManager)
        {
            _dbContextProvider = dbContextProvider;
            _featureManager = featureManager;
        }
        public async Task<TEntity?> GetByIdAsync<TEntity>(long id, QueryInclude<TEntity>? include = null, IMasterUser ? customUser = null, CancellationToken cancellationToken = default)
            where TEntity : class, IEntity
        {
            // The context is created for customUser when one is given. The finally block disposes
            // it even when the selector or the authorization check throws.
            var context = GetContext(customUser);
            try
            {
                var entitySet = GetEntitySet(_featureManager, context, include);
                var entitySelector = context.GetService<IEntitySelector<TEntity>>();
                // A null include falls back to the default. When UseDefault is true, the selector
                // keeps whatever Include it already had.
                include ??= QueryInclude<TEntity>.Default();

                if (!include.UseDefault)
                {
                    entitySelector.Include = include.Includes;
                }
                
                var entity = await entitySelector.GetById(id, entitySet, cancellationToken);
                // A null result may mean the row is missing or that the caller's security filter
                // hides it. The same id is looked up again through a set secured for
                // SystemMasterUser. Example: id 42 exists but is filtered out for the caller, so
                // the first lookup gives null, the system lookup finds it, and the call throws. Id
                // 999 is absent in both lookups, so the call returns null.
                if (entity == null)
                {
                    var systemEntitySet = GetEntitySet(_featureManager, context, include, SystemMasterUser.Create());
                    if (await entitySelector.GetById(id, systemEntitySet, cancellationToken) != null)
                    {
                        // context.User is the user the context was created for, so the exception
                        // names the caller and not the system user used for the recheck.
                        throw new NotAuthorizedException(context.User.Id, typeof(TEntity).Name, "read");
                    }
                }

                return entity;
            }
            finally
            {
                if (context != null)
                    await context.DisposeAsync();
            }
        }

        public async Task<TEntity> GetByIdOrThrowAsync<TEntity>(long id, QueryInclude<TEntity>? include = null, IMasterUser? customUser = null, CancellationToken cancellationToken = default) where TEntity : class, IEntity
        {
            // Hidden rows already throw NotAuthorizedException inside GetByIdAsync, so only ids
            // missing for every user get here as null.
            var result = await GetByIdAsync(id, include, customUser, cancellationToken);
            if (result == null)
            {
                throw new ItemNotFoundException(typeof(TEntity), id);
            }

            return result;
        }

        public Task<TEntity?> QuerySingleAsync<TEntity>(Func<IQueryable<TEntity>, Task<TEntity?>> predicate, QueryInclude<TEntity>? include = null, IMasterUser? customUser = null)
            where TEntity : class, IEntity
        {
            // Forwards with TValue set to TEntity?, so a nullable entity comes back directly.
            return QuerySingleAsync<TEntity, TEntity?>(predicate, include, customUser);
        }

        public async Task<TValue?> QuerySingleAsync<TEntity, TValue>(Func<IQueryable<TEntity>, Task<TValue?>> predicate,
            QueryInclude<TEntity>? include = null, IMasterUser? customUser = null) where TEntity : class, IEntity
        {
            var context = GetContext(customUser);
            try
            {
                var entitySet = GetEntitySet(_featureManager, context, include);
                TValue? result;
                try
                {
                    // An InvalidOperationException from the predicate becomes default(TValue),
                    // which is null for reference types. For example, SingleAsync with no match,
                    // or with more than one match, returns null instead of throwing.
                    result = await predicate(entitySet);
                }
                catch (InvalidOperationException)
                {
                    result = default(TValue);
                }
          
                return result;
            }
            finally
            {
                if (context != null)
                    await context.DisposeAsync();
            }
        }

        public async Task<TEntity> QuerySingleOrThrowAsync<TEntity>(Func<IQueryable<TEntity>, Task<TEntity>> predicate,
            QueryInclude<TEntity>? include = null, IMasterUser? customUser = null) where TEntity : class, IEntity
        {
            // The null-forgiving operator only quiets the nullability mismatch between
            // Task<TEntity> and Task<TEntity?>. It does not change the delegate.
            var result = await QuerySingleAsync<TEntity>(predicate!, include, customUser);
            if (result == null)
            {
                // This context and the set below are both built for SystemMasterUser, so the
                // predicate sees rows the caller's filter would hide.
                var context = GetContext(SystemMasterUser.Create());
                try
                {
                    var entitySet = GetEntitySet(_featureManager, context, include, SystemMasterUser.Create());
                    // This second call is wrapped in the same InvalidOperationException catch, so a
                    // Single-style predicate that finds nothing reaches ItemNotFoundException.
                    TEntity? systemResult;
                    try
                    {
                        systemResult = await predicate(entitySet);
                    }
                    catch (InvalidOperationException)
                    {
                        systemResult = null;
                    }
                    if (systemResult != null)
                    {
                        throw new NotAuthorizedException(context.User.Id, typeof(TEntity).Name, "read");
                    }
                }
                finally
                {
                    if (context != null)
                        await context.DisposeAsync();
                }

                // Reached when the system query also finds nothing. The finally above has already
                // disposed the system context. No entity id is available here, so a fixed label is
                // passed.
                throw new ItemNotFoundException(typeof(TEntity), "QuerySingleOrThrown");
            }

            return result;
        }

        public Task<IEnumerable<TEntity>> QueryAsync<TEntity>(Func<IQueryable<TEntity>, Task<IEnumerable<TEntity>>> predicate, QueryInclude<TEntity>? include = null, IMasterUser? customUser = null)
            where TEntity : class, IEntity
        {
            // Forwards with the result type equal to the entity type.
            return QueryAsync<TEntity, TEntity>(predicate, include, customUser);
        }

        public async Task<IEnumerable<TResultEntity>> QueryAsync<TEntity, TResultEntity>(Func<IQueryable<TEntity>, Task<IEnumerable<TResultEntity>>> predicate, QueryInclude<TEntity>? include = null, IMasterUser? customUser = null)
            where TEntity : class, IEntity
        {
            var context = GetContext(customUser);
            try
            {
                var entitySet = GetEntitySet(_featureManager, context, include);

                // The context is disposed as soon as this task completes. The predicate should
                // therefore materialize its results, for example with ToListAsync, and not return
                // a deferred sequence over entitySet.
                return await predicate(entitySet);
            }
            finally
            {
                if (context != null)
                    await context.DisposeAsync();
            }
        }

        /// <summary>
        /// Same per-call context and secured set as the overload above, but the delegate may return
        /// any TResponse, such as a count, a projection or a page.
        /// </summary>
        public async Task<TResponse> QueryAsync<TEntity, TResponse>(Func<IQueryable<TEntity>, Task<TResponse>> func,  QueryInclude<TEntity>? include = null, IMasterUser? customUser = null)
            where TEntity: class, IEntity
        {
            var database = GetContext(customUser);
            try
            {
                var entitySet = GetEntitySet(_featureManager, database, include);

                return await func(entitySet);
            }
            finally
            {
                if (database != null)
                    await database.DisposeAsync();
            }
        }

        public async Task<int> CountAsync<TEntity>(Expression<Func<TEntity, bool>> predicate, IMasterUser? customUser = null, CancellationToken cancellationToken = default)
            where TEntity : class, IEntity
        {
            var context = GetContext(customUser);
            try
            {
                // No include is passed, so the selector's current Include decides the graph. The
                // count applies the caller's security filter.
                var entitySet = GetEntitySet<TEntity>(_featureManager, context);
                return await entitySet.CountAsync(predicate, cancellationToken);
            }
            finally
            {
                // Released with the synchronous Dispose, unlike the DisposeAsync calls in the
                // other methods.
                context?.Dispose();
            }
        }

        public async Task<bool> HasAnyAsync<TEntity>(Expression<Func<TEntity, bool>> predicate,
            IMasterUser? customUser = null, CancellationToken cancellationToken = default)
            where TEntity : class, IEntity
        {
            var context = GetContext(customUser);
            try
            {
                var entitySet = GetEntitySet<TEntity>(_featureManager, context);
                // AnyAsync lets the database stop at the first visible match, so this check does
                // not count every matching row.
                return await entitySet.AnyAsync(predicate, cancellationToken);
            }
            finally
            {
                context?.Dispose();
            }
        }

        public async Task<TResponse> RunInTransactionAsync<TResponse>(Func<IMasterDataBase, Task<TResponse>> func, IMasterUser? customUser = null)
        {
            var database = GetContext(customUser);
            try
            {
                // The transaction uses ReadCommitted isolation. Nothing in this method commits it,
                // so any commit has to happen inside func before the context is disposed.
                database.BeginTransaction(IsolationLevel.ReadCommitted);

                return await func(database);
            }
            finally
            {
                if (database != null)
                    await database.DisposeAsync();
            }
        }

        public async Task RunInTransactionAsync(Func<IMasterDataBase, Task> func, IMasterUser? customUser = null)
        {
            var database = GetContext(customUser);
            try
            {
                // Same as the generic overload, for work with no result.
                database.BeginTransaction(IsolationLevel.ReadCommitted);
                await func(database);
            }
            finally
            {
                if (database != null)
                    await database.DisposeAsync();
            }
        }

        public async Task RunInTransactionSkipPermissionAsync(Func<IMasterDataBase, Task> func, IMasterUser? customUser = null)
        {
            var database = GetContext(customUser);
            try
            {
                try
                {
                    // The flag is set before the transaction begins and is turned off in the inner
                    // finally. That happens before the outer finally disposes the context, so the
                    // flag is cleared even when func throws.
                    database.SkipPermissionCheckInterceptor = true;
                database.BeginTransaction(IsolationLevel.ReadCommitted);
                await func(database);
                }
                finally
                {
                    database.SkipPermissionCheckInterceptor = false;
                }
                
            }
            finally
            {
                if (database != null) 
                    await database.DisposeAsync();
            }
        }
        /// <summary>
        /// Generic counterpart of the method above. The flag is set and reset in the same order
        /// around the returned value.
        /// </summary>
        public async Task<TResponse> RunInTransactionSkipPermissionAsync<TResponse>(Func<IMasterDataBase, Task<TResponse>> func, IMasterUser? customUser = null)
        {
            var database = GetContext(customUser);
            try
            {
                try
                {
                    database.SkipPermissionCheckInterceptor = true;
                    database.BeginTransaction(IsolationLevel.ReadCommitted);
                    return await func(database);
                }
                finally
                {
                    database.SkipPermissionCheckInterceptor = false;
                }
                
            }
            finally
            {
                if (database != null) 
                    await database.DisposeAsync();
            }
        }

        public async Task<TResponse> RunCustomQueryAsync<TQueryModel, TResponse>(
            Func<ICustomDataQueryProvider<TQueryModel>, Task<TResponse>> func, IMasterUser? customUser = null)
            where TQueryModel : class
        {
            // The context is created without customUser. The caller's user reaches the query
            // provider only through SetContext below.
            var context = GetContext();
            try
            {
                // The provider is resolved from the context's own services, so only types
                // registered there can be queried.
                var queryProvider = context.GetService<ICustomDataQueryProvider<TQueryModel>>();
                if (queryProvider == null)
                {
                    throw new ApplicationException($"Custom data query provider {typeof(TQueryModel).Name} is not registered");
                }
                // Without a custom user, the IMasterUser registered in the context's services is
                // used.
                var user = customUser ?? context.GetService<IMasterUser>();
                // No-tracking is set before the provider receives the context, so the provider's
                // queries return untracked results.
                context.ChangeTracker.QueryTrackingBehavior = QueryTrackingBehavior.NoTracking;
                queryProvider.SetContext(context, user);

                // func must finish its work before the returned task completes, because the
                // context is disposed immediately after.
                return await func(queryProvider);
            }
            finally
            {
                if (context != null)
                    await context.DisposeAsync();
            }
        }


        private static IQueryable<TEntity> GetEntitySet<TEntity>(IFeatureManager featureManager, MasterDbContextBase context,QueryInclude<TEntity>? include = null, IMasterUser? customUser = null) where TEntity : class, IEntity
        {
            // customUser changes only the user for the security filter. The context keeps its own
            // User. The system rechecks use this to query as SystemMasterUser on a context built
            // for someone else.
            var securityUser = customUser ?? context.User;
            // The selector is resolved from the context's services.
            var entitySelector = context.GetService<IEntitySelector<TEntity>>();

            // This turns off tracking for the whole context, so every later query on it is also
            // untracked.
            context.ChangeTracker.QueryTrackingBehavior = QueryTrackingBehavior.NoTracking;
            // Every set returned by this helper starts from ToSecureQuery. No read in this class
            // uses the unfiltered DbSet.
            var entitySet = context.Set<TEntity>().ToSecureQuery(securityUser, featureManager);

            // Without a registered selector, the secured set is returned with no graph expansion.
            if (entitySelector != null)
            {
                include ??= QueryInclude<TEntity>.Default();
                if (!include.UseDefault)
                {
                    // Assigning Include changes the selector instance itself, so
                    // GetFullEntityGraph below uses the requested includes.
                    entitySelector.Include = include.Includes;
                }
                entitySet = entitySelector.GetFullEntityGraph(entitySet);
            }

            return entitySet;
        }
        
        /// <summary>
        /// Public so other code can open a context directly. A caller that does so must dispose it,
        /// as every method here does.
        /// </summary>
        public MasterDbContextBase GetContext(IMasterUser? customUser = null)
        {
            return _dbContextProvider.GetContext(customUser);
        }

        /// <summary>
        /// Maintenance calls await the context's work, so the using declaration disposes the
        /// context only after that work finishes.
        /// </summary>
        async Task IMasterDbManager.CleanUp()
        {
            using var dbContext = GetContext();
            // The using declaration disposes the context synchronously after the awaited
            // maintenance work.
            await dbContext.CleanUp();
        }

        async Task IMasterDbManager.Wipe()
        {
            using var dbContext = GetContext();
            await dbContext.Wipe();
        }

        async Task IMasterDbManager.CleanUpAndRestoreSeedData()
        {
            using var dbContext = GetContext();
            await dbContext.CleanUpAndRestoreSeedData();
        }

        async Task IMasterDbManager.EnsureSeedData()
        {
            using var dbContext = GetContext();
            await dbContext.EnsureSeedData();
        }

        /// <summary>
        /// Migrate is synchronous, so the using declaration disposes the context right after it
        /// returns.
        /// </summary>
        void IMasterDbManager.Migrate()
        {
            using var dbContext = GetContext();
            dbContext.Migrate();
        }

        public bool CanConnect()
        {
            using var dbContext = GetContext();
            // Opens a new context only to test connectivity through the EF Core DatabaseFacade,
            // then disposes it.
            return dbContext.Database.CanConnect();
        }


        /// <summary>
        /// As an async iterator, nothing here runs until the caller starts enumerating. A missing
        /// provider is reported on the first MoveNextAsync, not when the method is called. The
        /// finally runs when enumeration ends, throws, or the enumerator is disposed after an early
        /// break.
        /// </summary>
        public async IAsyncEnumerable<TResponse> StreamCustomQueryAsync<TQueryModel, TResponse>(
            Func<ICustomDataQueryProvider<TQueryModel>, Task<IAsyncEnumerable<TResponse>>> queryBuilder,
            IMasterUser? customUser = null)
            where TQueryModel : class
        {
            var context = GetContext();
            try
            {
                var queryProvider = context.GetService<ICustomDataQueryProvider<TQueryModel>>();
                if (queryProvider == null)
                {
                    throw new ApplicationException($"Custom data query provider {typeof(TQueryModel).Name} is not registered");
                }
                var user = customUser ?? context.GetService<IMasterUser>();
                context.ChangeTracker.QueryTrackingBehavior = QueryTrackingBehavior.NoTracking;
                queryProvider.SetContext(context, user);

                // queryBuilder is awaited once to get the stream. Its items are then passed on one
                // at a time while the context stays open.
                await foreach (var item in await queryBuilder(queryProvider))
                {
                    yield return item;
                }
            }
            finally
            {
                if (context != null)
                    await context.DisposeAsync();
            }
        }

        /// <summary>
        /// Same as the overload above, except the builder returns the stream directly.
        /// </summary>
        public async IAsyncEnumerable<TResponse> StreamCustomQueryAsync<TQueryModel, TResponse>(
            Func<ICustomDataQueryProvider<TQueryModel>, IAsyncEnumerable<TResponse>> queryBuilder,
            IMasterUser? customUser = null)
            where TQueryModel : class
        {
            var context = GetContext();
            try
            {
                var queryProvider = context.GetService<ICustomDataQueryProvider<TQueryModel>>();
                if (queryProvider == null)
                {
                    throw new ApplicationException($"Custom data query provider {typeof(TQueryModel).Name} is not registered");
                }
                var user = customUser ?? context.GetService<IMasterUser>();
                context.ChangeTracker.QueryTrackingBehavior = QueryTrackingBehavior.NoTracking;
                queryProvider.SetContext(context, user);

                await foreach (var item in queryBuilder(queryProvider))
                {
                    yield return item;
                }
            }
            finally
            {
                if (context != null)
                    await context.DisposeAsync();
            }
        }

        public async IAsyncEnumerable<TResponse> StreamQueryAsync<TEntity, TResponse>(
            Func<IQueryable<TEntity>, IAsyncEnumerable<TResponse>> queryBuilder,
            QueryInclude<TEntity>? include = null,
            IMasterUser? customUser = null)
            where TEntity : class, IEntity
        {
            // Unlike the custom-query streams, this context is created for customUser, so the
            // secure filter uses that user.
            var context = GetContext(customUser);
            try
            {
                context.ChangeTracker.QueryTrackingBehavior = QueryTrackingBehavior.NoTracking;

                var entitySet = GetEntitySet<TEntity>(_featureManager, context, include);

                // Rows are read from the database as the consumer asks for them. The context stays
                // open between items and is disposed only in the finally.
                await foreach (var item in queryBuilder(entitySet))
                {
                    yield return item;
                }
            }
            finally
            {
                if (context != null)
                    await context.DisposeAsync();
            }
        }
    }
}
