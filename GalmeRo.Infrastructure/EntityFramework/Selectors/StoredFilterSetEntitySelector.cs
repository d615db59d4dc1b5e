/*
 * Shapes queries for stored filter sets so that their Items collection is loaded with them, and
 * finds one set by Id. GetById builds on GetFullEntityGraph, so both methods use the same include.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;
using GalmeRo.EventHandling.Abstractions;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class StoredFilterSetEntitySelector : IEntitySelector<StoredFilterSet>
{
    public Func<IQueryable<StoredFilterSet>, IIncludableQueryable<StoredFilterSet, object>> Include { get; set; } =
        source => source.Include(x => x.Items);

    public IQueryable<StoredFilterSet> GetFullEntityGraph(IQueryable<StoredFilterSet> query)
    {
        if (Include is null)
        {
            return query;
        }

        return Include(query);
    }

    /// <summary>
    /// Returns the default value, null for a class entity, when no set has this Id.
    /// </summary>
    public async Task<StoredFilterSet> GetById(long id, IQueryable<StoredFilterSet> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
