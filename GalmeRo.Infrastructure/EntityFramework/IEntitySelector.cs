using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;

namespace GalmeRo.Infrastructure.EntityFramework;

public interface IEntitySelector<TEntity> where TEntity : class
{
    /// <summary>
    /// Set by callers to choose the related data loaded with the entity.
    /// </summary>
    public Func<IQueryable<TEntity>, IIncludableQueryable<TEntity, object>> Include { get; set; }
    IQueryable<TEntity> GetFullEntityGraph(IQueryable<TEntity> query);
    /// <summary>
    /// Looks up one entity by id inside the query the caller passes in. Selectors of views keyed
    /// otherwise offer no lookup by id.
    /// </summary>
    Task<TEntity> GetById(long id, IQueryable<TEntity> query, CancellationToken cancellationToken = default)
        => throw new NotSupportedException($"{typeof(TEntity).Name} has no lookup by id.");
}
