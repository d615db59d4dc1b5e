using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal partial class AgentCustomDataQuery
{
    /// <summary>
    /// Lists the agents that are not deleted, with the access group of their admin facade. The
    /// host's connection is left for the caller to set.
    /// </summary>
    protected override IQueryable<AgentCustomQueryResultItem> QueryInternal() => _dbContext.Set<AgentAdminFacade>()
        .Where(facade => !facade.Agent.IsDeleted)
        .Select(facade => new AgentCustomQueryResultItem
        {
            Id = facade.Agent.Id,
            AccessGroupId = facade.AccessGroupId,
            Key = facade.Agent.Key,
            Name = facade.Agent.Name,
            HostId = facade.Agent.HostId,
            HostName = facade.Agent.Host.Name,
            Description = facade.Agent.Detailed.Description,
            Action = facade.Agent.Action,
            ConnectedInfo = facade.Agent.Detailed.AgentInfo,
            ConnectedVersion = facade.Agent.ClientVersion,
            ConnectedIsAwaiting = facade.Agent.Action == AgentAction.Reconnecting,
            State = facade.Agent.State,
            CreatedOn = facade.Agent.CreatedOn,
            ModifiedOn = facade.Agent.ModifiedOn,
            AgentGroups = facade.Agent.AgentGroups
        });
}
