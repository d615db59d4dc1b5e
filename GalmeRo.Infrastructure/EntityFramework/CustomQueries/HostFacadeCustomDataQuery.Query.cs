using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal partial class HostFacadeCustomDataQuery
{
    /// <summary>
    /// Lists the host facades of hosts that are not deleted, with their connection (left join) and
    /// the facades of their agents that are not deleted.
    /// </summary>
    protected override IQueryable<HostFacadeCustomQueryResultItem> QueryInternal() => _dbContext.Set<HostFacade>()
        .Where(facade => !facade.Host.IsDeleted)
        .GroupJoin(_dbContext.Set<ConnectedHost>(),
            facade => facade.Id,
            connectedHost => connectedHost.HostId,
            (facade, connectedHosts) => new { facade, connectedHosts })
        .SelectMany(joined => joined.connectedHosts.DefaultIfEmpty(), (joined, connectedHost) => new HostFacadeCustomQueryResultItem
        {
            Id = joined.facade.Id,
            Host = joined.facade.Host,
            AgentsLimit = joined.facade.Host.AgentsLimit,
            ConnectedId = (Guid?)connectedHost.Key,
            HostInformation = connectedHost.HostInfo,
            HostVersion = connectedHost.HostVersion,
            IsAwaitingReconnection = (bool?)connectedHost.IsAwaitingReconnection,
            LastPing = connectedHost.LastPing,
            AccessGroupId = joined.facade.AccessGroupId,
            AccessGroup = joined.facade.AccessGroup,
            CreatedOn = joined.facade.Host.CreatedOn,
            ModifiedOn = joined.facade.Host.ModifiedOn,
            Agents = _dbContext.Set<AgentFacade>()
                .Where(agent => agent.Agent.HostId == joined.facade.Id && !agent.Agent.IsDeleted)
                .Select(agent => new AgentFacade
                {
                    Id = agent.Id,
                    AccessGroupId = agent.AccessGroupId,
                    Agent = agent.Agent
                })
                .ToList()
        });
}
