/*
 * Reads WorkflowHistory rows by Id from a query the caller supplies. The query first passes
 * through GetFullEntityGraph, so a runtime-assigned Include callback can add eager loading.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models;
using GalmeRo.Workflows.Core.Data.Models;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class WorkflowHistoryEntitySelector : IEntitySelector<WorkflowHistory>
{
    /// <summary>
    /// Starts null, so history rows load without navigations.
    /// </summary>
    public Func<IQueryable<WorkflowHistory>, IIncludableQueryable<WorkflowHistory, object>>? Include { get; set; } =
        null;

    public IQueryable<WorkflowHistory> GetFullEntityGraph(IQueryable<WorkflowHistory> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<WorkflowHistory?> GetById(long id, IQueryable<WorkflowHistory> query, CancellationToken cancellationToken = default)
    {
        // Takes the first row with the Id, or null when there is none.
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
