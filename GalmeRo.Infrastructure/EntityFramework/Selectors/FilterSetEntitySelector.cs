/*
 * Reads a FilterSet by Id together with both of its item collections, FilterSetItems and
 * FilterSetFastItems, through the default Include hook.
 */
namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class FilterSetEntitySelector : IEntitySelector<FilterSet>
{
    /// <summary>
    /// Both includes hang off the root FilterSet; a caller-supplied hook replaces them entirely.
    /// </summary>
    public Func<IQueryable<FilterSet>, IIncludableQueryable<FilterSet, object>>? Include { get; set; } = source => source.Include(x => x.FilterSetItems).Include(x => x.FilterSetFastItems);

    public IQueryable<FilterSet> GetFullEntityGraph(IQueryable<FilterSet> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<FilterSet> GetById(long id, IQueryable<FilterSet> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
