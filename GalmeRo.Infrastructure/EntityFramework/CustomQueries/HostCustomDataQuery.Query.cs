using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal partial class HostCustomDataQuery
{
    /// <summary>
    /// Lists the hosts that are not deleted with the access group of their admin facade, their
    /// connection (left join, so a host that never connected has empty connection fields) and their
    /// agents that are not deleted.
    /// </summary>
    protected override IQueryable<HostCustomQueryResultItem> QueryInternal() => _dbContext.Set<HostAdminFacade>()
        .Where(facade => !facade.Host.IsDeleted)
        .GroupJoin(_dbContext.Set<ConnectedHost>(),
            facade => facade.Id,
            connectedHost => connectedHost.HostId,
            (facade, connectedHosts) => new { facade, connectedHosts })
        .SelectMany(joined => joined.connectedHosts.DefaultIfEmpty(), (joined, connectedHost) => new HostCustomQueryResultItem
        {
            Id = joined.facade.Host.Id,
            Key = joined.facade.Host.Key,
            Name = joined.facade.Host.Name,
            Description = joined.facade.Host.Description,
            WithCredential = joined.facade.Host.WithCredential,
            ScreenWidth = joined.facade.Host.ScreenWidth,
            ScreenHeight = joined.facade.Host.ScreenHeight,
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
            Agents = _dbContext.Set<AgentAdminFacade>()
                .Where(agent => agent.Agent.HostId == joined.facade.Id && !agent.Agent.IsDeleted)
                .Select(agent => new AgentAdminFacade
                {
                    Id = agent.Id,
                    AccessGroupId = agent.AccessGroupId,
                    Agent = agent.Agent
                })
                .ToList()
        });
}
