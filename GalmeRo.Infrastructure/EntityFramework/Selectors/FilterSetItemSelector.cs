/*
 * Resolves FilterSetItem rows by Id, applying the Include hook first, and only when one has been
 * assigned.
 */
namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

public class FilterSetItemSelector : IEntitySelector<FilterSetItem>
{
    public Func<IQueryable<FilterSetItem>, IIncludableQueryable<FilterSetItem, object>>? Include { get; set; }

    public IQueryable<FilterSetItem> GetFullEntityGraph(IQueryable<FilterSetItem> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<FilterSetItem?> GetById(long id, IQueryable<FilterSetItem> query, CancellationToken cancellationToken = default)
    {
        // The Id filter is added after the includes, and FirstOrDefaultAsync returns null for an
        // unknown Id.
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
