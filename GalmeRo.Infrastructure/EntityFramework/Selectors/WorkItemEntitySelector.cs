/*
 * Returns WorkItem rows with WorkDefinition and WorkQueue eager-loaded by the default Include.
 * GetFullEntityGraph applies that Include before GetById filters by Id.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class WorkItemEntitySelector : IEntitySelector<WorkItem>
{
    public Func<IQueryable<WorkItem>, IIncludableQueryable<WorkItem, object>>? Include { get; set; } =
        source => source
            .Include(i => i.WorkDefinition)
            .Include(i => i.WorkQueue);

    public IQueryable<WorkItem> GetFullEntityGraph(IQueryable<WorkItem> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<WorkItem?> GetById(long id, IQueryable<WorkItem> query, CancellationToken cancellationToken = default)
    {
        // Awaiting runs the query, which yields null when no item has that Id.
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
