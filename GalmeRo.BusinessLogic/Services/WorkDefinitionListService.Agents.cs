using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Services;

public partial class WorkDefinitionListService
{
    /// <summary>
    /// Agents (not deleted) of the work definition's agent groups, each listed once and ordered by
    /// name. An agent counts as connected while its state is Connected or Working.
    /// </summary>
    public async Task<List<WorkDefinitionUiListAgentItem>> GetWorkDefinitionAgents(long workDefinitionId)
    {
        var workDefinition = await _databaseFactory.GetByIdOrThrowAsync<WorkDefinition>(workDefinitionId);
        var agentGroupIds = workDefinition.AgentGroupIds ?? [];

        var agents = await _databaseFactory.QueryAsync<Agent, List<Agent>>(query => query
            .Where(a => !a.IsDeleted && a.AgentGroups.Any(g => agentGroupIds.Contains(g.Id)))
            .OrderBy(a => a.Name)
            .ToListAsync());

        var connectionStatuses = agents.ToDictionary(a => a.Id,
            a => a.State is AgentState.Connected or AgentState.Working);

        return agents.Select(a => new WorkDefinitionUiListAgentItem(a, connectionStatuses)).ToList();
    }
}
