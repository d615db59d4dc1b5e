/*
 * Looks up DependencyTag rows by Id after optionally widening the query with eager loads from the
 * Include hook.
 */
namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class DependencyTagEntitySelector : IEntitySelector<DependencyTag>
{
    public Func<IQueryable<DependencyTag>, IIncludableQueryable<DependencyTag, object>>? Include { get; set; }

    public IQueryable<DependencyTag> GetFullEntityGraph(IQueryable<DependencyTag> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<DependencyTag> GetById(long id, IQueryable<DependencyTag> query, CancellationToken cancellationToken = default)
    {
        // Nothing runs against the database until FirstOrDefaultAsync, which sends one query with
        // the Id filter and any includes and returns null on no match.
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
