/*
 * Fetches WorkDefinition rows with their parameters, each parameter's RpaParameter, and the
 * AccessGroup. The default Include builds that graph, GetFullEntityGraph applies it, and GetById
 * narrows it to one Id.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class WorkDefinitionEntitySelector : IEntitySelector<WorkDefinition>
{
    public Func<IQueryable<WorkDefinition>, IIncludableQueryable<WorkDefinition, object>>? Include { get; set; } =
        source => source
            .Include(x => x.WorkDefinitionParams)
            .ThenInclude(x => x.RpaParameter)
            .Include(x => x.AccessGroup);

    public IQueryable<WorkDefinition> GetFullEntityGraph(IQueryable<WorkDefinition> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<WorkDefinition?> GetById(long id, IQueryable<WorkDefinition> query, CancellationToken cancellationToken = default)
    {
        // Returns null when no definition matches the Id.
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
