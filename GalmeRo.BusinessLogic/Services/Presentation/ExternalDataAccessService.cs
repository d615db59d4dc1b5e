using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Services.Linq;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Interfaces;
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Services.Presentation
{
    using GalmeRo.BusinessLogic.Abstractions.Services;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Service providing safe, filtered access to master database entities without exposing IQueryable.
    /// </summary>
    public sealed class ExternalDataAccessService : IExternalDataAccessService
    {
        private readonly IMasterDatabaseFactory _masterDatabaseFactory;
        private readonly ILogger<ExternalDataAccessService> _logger;

        public ExternalDataAccessService(IMasterDatabaseFactory masterDatabaseFactory, ILogger<ExternalDataAccessService> logger)
        {
            _masterDatabaseFactory = masterDatabaseFactory;
            _logger = logger;
        }

        /// <summary>
        /// Executes a query on entities of type <typeparamref name="TEntity"/> filtered by a LINQ <paramref name="expression"/>
        /// and maps each entity to the desired model type <typeparamref name="TModel"/> using <paramref name="mapper"/>.
        /// <para>
        /// The filter expression is simplified before being translated by Dynamic LINQ.
        /// </para>
        /// </summary>
        /// <typeparam name="TEntity">Entity type with a primary key of type long.</typeparam>
        /// <typeparam name="TModel">Target model type returned to application code.</typeparam>
        /// <param name="expression">Predicate applied to the entity's presentation model.</param>
        /// <param name="mapper">Mapping function from entity <typeparamref name="TEntity"/> to model <typeparamref name="TModel"/>.</param>
        /// <returns>List of projected model instances that match the filter; empty when none match or the query fails.</returns>
        public async Task<List<TModel>> ListEntriesAsync<TEntity, TModel>(
            Expression<Func<TModel, bool>>? expression,
            Func<TEntity, TModel> mapper,
            CancellationToken cancellationToken) where TEntity : class, IEntity where TModel : class
        {
            LambdaExpression parsedExpression;

            try
            {
                // simplify expression to remove DbParam and make linq expression dynamic AND LocalDB compatible
                var dynamicLinqExpressionInput = expression != null ? expression.Simplify().ToString() : "all => true";

                // The string is parsed against TEntity, while the expression was written against
                // TModel, so member names in the predicate must exist on the entity as well.
                parsedExpression = DynamicExpressionParser.ParseLambda(
                                    typeof(TEntity),
                                    null,
                                    dynamicLinqExpressionInput);

                // The mapper runs in memory after ToListAsync, so it is never translated to SQL
                // and sees fully loaded entities.
                return (await _masterDatabaseFactory.QueryAsync<TEntity>(async query =>
                    await query.Where(parsedExpression)
                        .ToListAsync(cancellationToken),
                    QueryInclude<TEntity>.Empty()))
                        .Select(mapper)
                        .ToList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "An error occurred during data quering");
                return [];
            }
        }
    }
}
