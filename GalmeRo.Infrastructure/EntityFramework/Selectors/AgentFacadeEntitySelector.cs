/*
 * Looks up AgentFacade rows by Id. By default the linked Agent is loaded eagerly through the
 * replaceable Include hook.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class AgentFacadeEntitySelector : IEntitySelector<AgentFacade>
{
    public Func<IQueryable<AgentFacade>, IIncludableQueryable<AgentFacade, object>>? Include { get; set; } = source => 
        source.Include(x => x.Agent);
    
    public IQueryable<AgentFacade> GetFullEntityGraph(IQueryable<AgentFacade> query)
    {
        // Assigning null to Include skips the default Agent include, returning facades without
        // their agent.
        if (Include is not null)
        {
            query = Include(query);
        }
        return query;
    }

    public async Task<AgentFacade?> GetById(long id, IQueryable<AgentFacade> query, CancellationToken cancellationToken = default)
    {
        // Null when no facade in the passed query has the given Id.
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
