/*
 * Loads one AgentFacade in a single query, together with its agent's host, Detailed data and agent
 * groups, plus the facade's access group.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Services.Abstractions;

namespace GalmeRo.BusinessLogic.Services;

public class AgentFacadesService: IAgentFacadesService
{
    private readonly IMasterDatabaseFactory _masterDatabaseFactory;

    public AgentFacadesService(IMasterDatabaseFactory masterDatabaseFactory)
    {
        _masterDatabaseFactory = masterDatabaseFactory;
    }

    public async Task<AgentFacade?> GetByAgentIdAsync(long agentId)
    {
        // The predicate compares the facade's own Id with agentId. The single-or-throw helper
        // handles the case where FirstOrDefault finds nothing.
        return await _masterDatabaseFactory.QuerySingleOrThrowAsync<AgentFacade>(
            async query => await query.FirstOrDefaultAsync(f => f.Id == agentId),
            QueryInclude<AgentFacade>
                .Define(x => x.Include(i => i.Agent!).ThenInclude(t => t.Host)
                    .Include(i => i.Agent!).ThenInclude(t => t.Detailed)
                    .Include(i => i.AccessGroup)
                    .Include(i => i.Agent).ThenInclude(i => i!.AgentGroups)
                ));
    }
}
