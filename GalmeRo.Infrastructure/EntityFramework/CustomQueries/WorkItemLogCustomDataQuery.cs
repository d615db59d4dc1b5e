/*
 * Lists work item log entries joined to their work definition only to take its AccessGroupId. The
 * definition, project and agent names come from columns stored on the log row itself, not from the
 * related entities.
 */
using Microsoft.FeatureManagement;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal class WorkItemLogCustomDataQuery : CustomDataQueryBase<WorkItemLogCustomQueryResultItem>
{
    public WorkItemLogCustomDataQuery(IFeatureManager featureManager)
        : base(featureManager)
    {
    }

    /// <summary>
    /// This is an inner join, so a log entry whose WorkDefinitionId matches no WorkDefinition row
    /// is left out. Deleted definitions still match, since IsDeleted is not checked here.
    /// </summary>
    protected override IQueryable<WorkItemLogCustomQueryResultItem> QueryInternal()
        => _dbContext.Set<WorkItemLog>()
            .Join(_dbContext.Set<WorkDefinition>(),
                workItemLog => workItemLog.WorkDefinitionId,
                workDefinition => workDefinition.Id,
                (workItemLog, workDefinition) => new WorkItemLogCustomQueryResultItem
                {
                    Id = workItemLog.Id,
                    Level = workItemLog.Level,
                    Time = workItemLog.Time,
                    Message = workItemLog.Message,
                    WorkItemId = workItemLog.WorkItemId,
                    WorkDefinitionId = workItemLog.WorkDefinitionId,
                    WorkDefinitionName = workItemLog.WorkDefinitionName,
                    ProjectId = workItemLog.ProjectId,
                    ProjectName = workItemLog.ProjectName,
                    AgentId = workItemLog.AgentId,
                    AgentName = workItemLog.AgentName,
                    AccessGroupId = workDefinition.AccessGroupId,
                });
}
