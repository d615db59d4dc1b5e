/*
 * Finds WorkflowLog rows by Id. The caller's query goes through GetFullEntityGraph, which applies
 * the Include callback only when one is set, and FirstOrDefaultAsync then filters it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models;
using GalmeRo.Workflows.Core.Data.Models;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class WorkflowLogEntitySelector : IEntitySelector<WorkflowLog>
{
    /// <summary>
    /// Null by default, so no navigations are loaded.
    /// </summary>
    public Func<IQueryable<WorkflowLog>, IIncludableQueryable<WorkflowLog, object>>? Include { get; set; } =
        null;

    public IQueryable<WorkflowLog> GetFullEntityGraph(IQueryable<WorkflowLog> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<WorkflowLog?> GetById(long id, IQueryable<WorkflowLog> query, CancellationToken cancellationToken = default)
    {
        // Passes the token to the running query and yields null when no log has this Id.
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
