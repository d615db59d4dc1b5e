/*
 * Lists work items with the names of their work definition, work queue, data queue and agent,
 * reached through navigation properties. AccessGroupId is taken from the work definition rather
 * than from the work item.
 */
using Microsoft.FeatureManagement;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

/// <summary>
/// The launcher comes from a left join of CreatedBy against UserId in the user view. A work item
/// whose creator has no user-view row keeps its row, with UserLaunchName null, while UserLaunchId
/// still holds CreatedBy. Two user-view rows for one id would return the item twice.
/// </summary>
internal class WorkItemCustomDataQuery : CustomDataQueryBase<WorkItemCustomQueryResultItem>
{
    public WorkItemCustomDataQuery(IFeatureManager featureManager)
        : base(featureManager)
    {
    }

    /// <summary>
    /// Lists the work items with their work definition (whose access group they take), queues,
    /// agent and the user who launched them (left join on the user view).
    /// </summary>
    protected override IQueryable<WorkItemCustomQueryResultItem> QueryInternal() => _dbContext.Set<WorkItem>()
        .GroupJoin(_dbContext.Set<AspUserViewModel>(),
            workItem => workItem.CreatedBy,
            user => user.UserId,
            (workItem, users) => new { workItem, users })
        .SelectMany(joined => joined.users.DefaultIfEmpty(), (joined, launcher) => new WorkItemCustomQueryResultItem
        {
            Id = joined.workItem.Id,
            WorkStatus = joined.workItem.WorkStatus,
            StartType = joined.workItem.StartType,
            EntryTime = joined.workItem.CreationTime,
            LastStartTime = joined.workItem.ExecutionStartTime,
            ProcessEndTime = joined.workItem.ExecutionEndTime,
            UserLaunchName = launcher.UserName,
            UserLaunchId = joined.workItem.CreatedBy,
            WorkDefinitionId = joined.workItem.WorkDefinitionId,
            WorkDefinitionName = joined.workItem.WorkDefinition.Name,
            WorkQueueId = joined.workItem.WorkQueueId,
            WorkQueueName = joined.workItem.WorkQueue.Name,
            DataQueueId = joined.workItem.DataQueueId,
            DataQueueName = joined.workItem.DataQueue.Name,
            AgentId = joined.workItem.AgentId,
            AgentName = joined.workItem.Agent.Name,
            AgentVersion = joined.workItem.ClientVersion,
            IsSoftStopActive = joined.workItem.SoftStopFlag,
            AccessGroupId = joined.workItem.WorkDefinition.AccessGroupId
        });
}
