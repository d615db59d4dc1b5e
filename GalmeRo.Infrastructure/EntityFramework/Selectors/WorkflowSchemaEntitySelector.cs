/*
 * Fetches WorkflowSchema rows with their AccessGroup eager-loaded by the default Include. GetById
 * passes the caller's query through GetFullEntityGraph and then filters by Id.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models;
using GalmeRo.Workflows.Core.Data.Models;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class WorkflowSchemaEntitySelector : IEntitySelector<WorkflowSchema>
{
    public Func<IQueryable<WorkflowSchema>, IIncludableQueryable<WorkflowSchema, object>>? Include { get; set; } =
        source => source.Include(x => x.AccessGroup);

    public IQueryable<WorkflowSchema> GetFullEntityGraph(IQueryable<WorkflowSchema> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<WorkflowSchema?> GetById(long id, IQueryable<WorkflowSchema> query, CancellationToken cancellationToken = default)
    {
        // Null when no schema has the given Id.
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
