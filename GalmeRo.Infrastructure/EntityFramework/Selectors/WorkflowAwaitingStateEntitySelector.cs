/*
 * Looks up WorkflowAwaitingState rows, from the workflow data models, by Id. GetById composes the
 * caller's query with GetFullEntityGraph, which applies Include only when one has been assigned.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models;
using GalmeRo.Workflows.Core.Data.Models;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class WorkflowAwaitingStateEntitySelector : IEntitySelector<WorkflowAwaitingState>
{
    /// <summary>
    /// No eager loading by default; assigning a callback pulls related data into every GetById
    /// result.
    /// </summary>
    public Func<IQueryable<WorkflowAwaitingState>, IIncludableQueryable<WorkflowAwaitingState, object>>? Include { get; set; } =
        null;

    public IQueryable<WorkflowAwaitingState> GetFullEntityGraph(IQueryable<WorkflowAwaitingState> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<WorkflowAwaitingState?> GetById(long id, IQueryable<WorkflowAwaitingState> query, CancellationToken cancellationToken = default)
    {
        // Null when nothing matches the Id.
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
