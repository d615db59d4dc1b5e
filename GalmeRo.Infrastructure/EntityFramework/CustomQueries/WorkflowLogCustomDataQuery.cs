/*
 * Lists workflow activity log entries joined to their workflow schema for its AccessGroupId and
 * LastStatus. The activity, user, schema name and times come from the log row's own columns.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.FeatureManagement;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Workflows.Core.Data.Models;
using GalmeRo.Workflows.Core.Data.CustomQueries;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal sealed class WorkflowLogCustomDataQuery : CustomDataQueryBase<WorkflowLogCustomQueryResultItem>
{
    public WorkflowLogCustomDataQuery(IFeatureManager featureManager)
        : base(featureManager)
    {
    }

    /// <summary>
    /// This is an inner join, so log rows without a matching schema are dropped. Status is the
    /// schema's LastStatus, so every entry of one schema shows the same value. WorkflowSchemaName
    /// is the WorkflowName stored on the log, not the schema's current Name.
    /// </summary>
    protected override IQueryable<WorkflowLogCustomQueryResultItem> QueryInternal()
        => _dbContext
            .Set<WorkflowLog>()
            .Join(
                _dbContext.Set<WorkflowSchema>(),
                wfLog => wfLog.WorkflowSchemaId,
                wfSchema => wfSchema.Id,
                (wfLog, wfSchema) => new WorkflowLogCustomQueryResultItem
                {
                    Id = wfLog.Id,
                    WorkflowSchemaId = wfSchema.Id,
                    WorkflowInstanceId = wfLog.WorkflowInstanceId,
                    ActivityId = wfLog.ActivityId,
                    ActivityName = wfLog.ActivityName,
                    UniqueName = wfLog.UniqueName,
                    WorkflowSchemaName = wfLog.WorkflowName,
                    UserId = wfLog.UserId,
                    UserName = wfLog.UserName,
                    StartType = wfLog.StartType,
                    StartTime = wfLog.StartTime,
                    EndTime = wfLog.EndTime,
                    Status = wfSchema.LastStatus,
                    AccessGroupId = wfSchema.AccessGroupId,
                    Comment = wfLog.Comment,
                });
}
