/*
 * Builds the work definition list in a static generic Query, so the same query can be built as
 * WorkDefinitionQueryResultItem here and as WorkDefinitionCountQueryResultItem by
 * WorkDefinitionCountCustomDataQuery. QueryInternal only hands it the base class's _dbContext. The
 * query runs in two projections. The first pairs each definition with its latest work item. The
 * second reads status and times from that pair and adds correlated subqueries for the project
 * version, the queue counts and the agents.
 */
using Microsoft.FeatureManagement;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal sealed class WorkDefinitionCustomDataQuery : CustomDataQueryBase<WorkDefinitionQueryResultItem>
{
    public WorkDefinitionCustomDataQuery(IFeatureManager featureManager)
        : base(featureManager)
    {
    }

    /// <summary>
    /// The new() constraint on Query is what lets it create TResultItem inside the projection; here
    /// TResultItem is the base result type.
    /// </summary>
    protected override IQueryable<WorkDefinitionQueryResultItem> QueryInternal() => Query<WorkDefinitionQueryResultItem>(_dbContext);

    /// <summary>
    /// Lists the work definitions that are not deleted with their last work item (the one with the
    /// highest id), project, work queue (its New and InProgress work items counted) and the agents
    /// of their agent groups, one row per agent and group.
    /// </summary>
    internal static IQueryable<TResultItem> Query<TResultItem>(IMasterDataBase dbContext)
        where TResultItem : WorkDefinitionQueryResultItem, new()
    {
        // Read into a local before the query so the projection can test membership against it. An
        // agent counts as connected when its AgentState is one of these states.
        var connectedStates = AgentStates.ConnectedStates;

        // Example: a definition with work items 5, 9 and 12 gets item 12 as lastWorkItem, and its
        // Status and times come from that item. With no work items, the long? and WorkStatus?
        // casts make CurrentWorkItemId and Status null instead of failing. QueueNewCount and
        // QueueProcessingCount count every New or InProgress work item in the definition's queue,
        // including items of other definitions on that queue. Each view row whose AgentGroupId is
        // in AgentGroupIds becomes an agent entry. ConnectedAgentsCount falls back to 0 when the
        // host has no ConnectedAgentsViewModel row, and AgentsLimit is 0 when the host limit is
        // null.
        return dbContext.Set<WorkDefinition>()
            .Where(workDefinition => !workDefinition.IsDeleted)
            .Select(workDefinition => new
            {
                workDefinition,
                lastWorkItem = workDefinition.WorkItems.OrderByDescending(workItem => workItem.Id).FirstOrDefault()
            })
            .Select(joined => new TResultItem
            {
                Id = joined.workDefinition.Id,
                Name = joined.workDefinition.Name,
                Description = joined.workDefinition.Description,
                CurrentWorkItemId = (long?)joined.lastWorkItem.Id,
                AccessGroupId = joined.workDefinition.AccessGroupId,
                AccessGroupName = joined.workDefinition.AccessGroup.Name,
                Status = (WorkStatus?)joined.lastWorkItem.WorkStatus,
                StartTime = joined.lastWorkItem.ExecutionStartTime,
                EndTime = joined.lastWorkItem.ExecutionEndTime,
                ProjectId = joined.workDefinition.ProjectId,
                ProjectName = joined.workDefinition.Project.Name,
                ProjectUsedVersion = dbContext.Set<RpaProjectVersion>()
                    .Where(version => version.Id == joined.workDefinition.UsedProjectVersionId)
                    .Select(version => version.Version)
                    .FirstOrDefault(),
                QueueId = joined.workDefinition.WorkQueueId,
                QueueName = joined.workDefinition.WorkQueue.Name,
                QueueNewCount = dbContext.Set<WorkItem>()
                    .Count(workItem => workItem.WorkQueueId == joined.workDefinition.WorkQueueId && workItem.WorkStatus == WorkStatus.New),
                QueueProcessingCount = dbContext.Set<WorkItem>()
                    .Count(workItem => workItem.WorkQueueId == joined.workDefinition.WorkQueueId && workItem.WorkStatus == WorkStatus.InProgress),
                Agents = dbContext.Set<WorkDefinitionAgentsViewModel>()
                    .Where(agent => joined.workDefinition.AgentGroupIds.Contains(agent.AgentGroupId))
                    .Select(agent => new WorkDefinitionCustomQueryAgentItem
                    {
                        WorkDefinitionId = joined.workDefinition.Id,
                        Id = agent.AgentId,
                        Name = agent.AgentName,
                        Action = agent.AgentAction,
                        Version = agent.ClientVersion,
                        IsConnected = connectedStates.Contains(agent.AgentState),
                        HostName = agent.HostName,
                        ConnectedAgentsCount = dbContext.Set<ConnectedAgentsViewModel>()
                            .Where(connected => connected.HostId == agent.HostId)
                            .Select(connected => connected.ConnectedAgentsCount)
                            .FirstOrDefault(),
                        AgentsLimit = agent.HostAgentsLimit ?? 0
                    })
                    .ToList(),
                WorkDefinitionAgentGroupIds = joined.workDefinition.AgentGroupIds,
                CreatedOn = joined.workDefinition.CreatedOn,
                ModifiedOn = joined.workDefinition.ModifiedOn
            });
    }
}
