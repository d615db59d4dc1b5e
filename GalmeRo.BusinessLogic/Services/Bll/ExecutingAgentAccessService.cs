/*
 * Decides whether an agent may run under an access group by asking the database whether that
 * access group is linked to any agent group that contains the agent.
 */
using GalmeRo.BusinessLogic.Abstractions.Services.Bll;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Services.Bll;

public class ExecutingAgentAccessService(IMasterDatabaseFactory databaseFactory) : IExecutingAgentAccessService
{
    public async Task<bool> CheckAsync(long? agentId, long? accessGroupId)
    {
        // If either id is missing, no restriction applies and the check passes.
        if (agentId == null || accessGroupId == null)
            return true;

        return await databaseFactory.HasAnyAsync<AccessGroupToAgentGroup>(p => p.AccessGroupId == accessGroupId &&
                                                                               p.AgentGroup.AgentGroupAgents.Any(p1 =>
                                                                                   p1.AgentId == agentId));
    }
}
