/*
 * Resolves WorkflowParameterSourceReference rows by Id. It composes the caller's query with the
 * optional Include callback through GetFullEntityGraph before filtering. The class is public and
 * unsealed, so it can be used or derived from outside the infrastructure assembly.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models;
using GalmeRo.Workflows.Core.Data.Models;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

public class WorkflowParameterSourceReferenceEntitySelector : IEntitySelector<WorkflowParameterSourceReference>
{
    /// <summary>
    /// Null by default, so no related data is loaded.
    /// </summary>
    public Func<IQueryable<WorkflowParameterSourceReference>, IIncludableQueryable<WorkflowParameterSourceReference, object>>? Include { get; set; } =
        null;

    public IQueryable<WorkflowParameterSourceReference> GetFullEntityGraph(IQueryable<WorkflowParameterSourceReference> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<WorkflowParameterSourceReference?> GetById(long id, IQueryable<WorkflowParameterSourceReference> query, CancellationToken cancellationToken = default)
    {
        // Null when no reference has this Id.
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
