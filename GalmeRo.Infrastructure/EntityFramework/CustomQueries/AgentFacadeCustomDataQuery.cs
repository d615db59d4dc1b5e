/*
 * Builds the query behind agent facade listings. Each agent facade whose agent is not marked
 * deleted becomes one flat result row. The row combines the agent with its host, connection
 * details, state, access group and agent groups. The base class adds the per-user security filter
 * when Query is called.
 */
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Enums;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.FeatureManagement;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal class AgentFacadeCustomDataQuery : CustomDataQueryBase<AgentFacadeCustomQueryResultItem>
{
    public AgentFacadeCustomDataQuery(IFeatureManager featureManager) : base(featureManager)
    { }
    /// <summary>
    /// Deleted agents are filtered out before the projection, so they never appear.
    /// ConnectedIsAwaiting is true only when the agent's Action equals AgentAction.Reconnecting.
    /// The query is deferred and reads _dbContext, so SetContext must run first.
    /// </summary>
    protected override IQueryable<AgentFacadeCustomQueryResultItem> QueryInternal() => _dbContext.Set<Common.Models.Entities.AgentFacade>()
        .Include(i => i.Agent)
        .ThenInclude(i => i.Detailed)
        .Include(i => i.Agent)
        .ThenInclude(t => t.Host)
        .Include(i => i.Agent)
        .ThenInclude(t => t.AgentGroups)
        .Include(i => i.AccessGroup)
        .Where(agentFacade => !agentFacade.Agent.IsDeleted)
        .Select(agentFacade => new AgentFacadeCustomQueryResultItem
        {
            Agent = agentFacade.Agent,

            Host = agentFacade.Agent.Host,
            ConnectedInfo = agentFacade.Agent.Detailed.AgentInfo,
            ConnectedVersion = agentFacade.Agent.ClientVersion,
            ConnectedIsAwaiting = agentFacade.Agent.Action == AgentAction.Reconnecting,
            State = agentFacade.Agent.State,

            AccessGroup = agentFacade.AccessGroup,
            AccessGroupId = agentFacade.AccessGroupId,

            AgentGroups = agentFacade.Agent.AgentGroups,

            CreatedOn = agentFacade.Agent.CreatedOn,
            ModifiedOn = agentFacade.Agent.ModifiedOn
        });
}
