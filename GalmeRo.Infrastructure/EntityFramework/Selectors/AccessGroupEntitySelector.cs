/*
 * Loads AccessGroup rows with their user groups and agent groups included by default. GetById runs
 * an Id lookup through the replaceable Include hook.
 */
using GalmeRo.Common.Models.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class AccessGroupEntitySelector : IEntitySelector<AccessGroup>
{
    public Func<IQueryable<AccessGroup>, IIncludableQueryable<AccessGroup, object>>? Include { get; set; } = source => 
        source.Include(x => x.UserGroups)
            .Include(x => x.AgentGroups);
    
    public IQueryable<AccessGroup> GetFullEntityGraph(IQueryable<AccessGroup> query)
    {
        // Setting Include to null drops all includes, so entities come back without their groups.
        if (Include is null)
        {
            return query;
        }
        return Include(query);
    }

    public async Task<AccessGroup?> GetById(long id, IQueryable<AccessGroup> query, CancellationToken cancellationToken = default)
    {
        // Null when no row in the given query has this Id; filters already on the query still
        // apply.
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
