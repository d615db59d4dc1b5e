/*
 * Finds WorkItemLog rows by Id. The query goes through GetFullEntityGraph, so any Include callback
 * assigned later shapes the lookup; by default no related data is loaded.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class WorkItemLogEntitySelector : IEntitySelector<WorkItemLog>
{
    public Func<IQueryable<WorkItemLog>, IIncludableQueryable<WorkItemLog, object>>? Include { get; set; } =
        null;

    public IQueryable<WorkItemLog> GetFullEntityGraph(IQueryable<WorkItemLog> query)
    {
        // A null Include means the caller's query comes back exactly as it was passed in.
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<WorkItemLog?> GetById(long id, IQueryable<WorkItemLog> query, CancellationToken cancellationToken = default)
    {
        // Null when no log entry has the given Id.
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
