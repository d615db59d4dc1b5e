/*
 * Lists workflow run history joined to its workflow schema, taking the schema's Name and
 * AccessGroupId. It exposes the schema's IsDeleted flag as IsWorkflowSchemaDeleted, so runs of
 * deleted schemas stay in the list and can be told apart.
 */
using Microsoft.FeatureManagement;
using GalmeRo.Workflows.Core.Data.CustomQueries;
using GalmeRo.Workflows.Core.Data.Models;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal sealed class WorkflowHistoryCustomDataQuery : CustomDataQueryBase<WorkflowHistoryCustomQueryResultItem>
{
    public WorkflowHistoryCustomDataQuery(IFeatureManager featureManager)
        : base(featureManager)
    {
    }

    /// <summary>
    /// Inner join on WorkflowSchemaId: a history row whose schema has no row in the WorkflowSchema
    /// set does not appear at all.
    /// </summary>
    protected override IQueryable<WorkflowHistoryCustomQueryResultItem> QueryInternal()
        => _dbContext
            .Set<WorkflowHistory>()
            .Join(_dbContext.Set<WorkflowSchema>(),
                wfHistory => wfHistory.WorkflowSchemaId,
                wfSchema => wfSchema.Id,
                (wfHistory, wfSchema) => new WorkflowHistoryCustomQueryResultItem
                {
                    Id = wfHistory.Id,
                    WorkflowSchemaId = wfSchema.Id,
                    WorkflowInstanceId = wfHistory.WorkflowInstanceId,
                    WorkflowSchemaName = wfSchema.Name,
                    IsWorkflowSchemaDeleted = wfSchema.IsDeleted,
                    StartType = wfHistory.StartType,
                    Status = wfHistory.Status,
                    StartTime = wfHistory.StartTime,
                    EndTime = wfHistory.EndTime,
                    Comment = wfHistory.Comment,
                    AccessGroupId = wfSchema.AccessGroupId,

                });
}
