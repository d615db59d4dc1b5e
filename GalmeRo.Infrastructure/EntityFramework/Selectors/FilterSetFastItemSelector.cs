/*
 * Public, unsealed selector for FilterSetFastItem that passes queries through an optional Include
 * hook and resolves one item by Id, returning null when none matches.
 */
namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

public class FilterSetFastItemSelector : IEntitySelector<FilterSetFastItem>
{
    /// <summary>
    /// No default, so items load without related data unless a hook is assigned.
    /// </summary>
    public Func<IQueryable<FilterSetFastItem>, IIncludableQueryable<FilterSetFastItem, object>>? Include { get; set; }

    public IQueryable<FilterSetFastItem> GetFullEntityGraph(IQueryable<FilterSetFastItem> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<FilterSetFastItem?> GetById(long id, IQueryable<FilterSetFastItem> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
