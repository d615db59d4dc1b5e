/*
 * Lists schedulers for a custom query, each with its schedule definition and access group
 * entities, the name of its work definition and the name of its workflow schema. The workflow
 * schema is found by a left join on WorkflowSchemaId. The other related data is reached through
 * the scheduler's navigation properties inside the projection.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.FeatureManagement;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Workflows.Core.Data.Models;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal class SchedulerCustomDataQuery : CustomDataQueryBase<SchedulerCustomQueryResultItem>
{
    public SchedulerCustomDataQuery(IFeatureManager featureManager)
        : base(featureManager)
    {
    }

    protected override IQueryable<SchedulerCustomQueryResultItem> QueryInternal()
    {
        IQueryable<Scheduler> scheduler =
            _dbContext
               .Set<Scheduler>()
               .Include(x => x.ScheduleDefinition)
               .Include(x => x.AccessGroup)
               .Include(x => x.WorkDefinition);

        DbSet<WorkflowSchema> schedWorkflow = _dbContext.Set<WorkflowSchema>();

        // GroupJoin plus SelectMany over DefaultIfEmpty keeps schedulers that have no matching
        // WorkflowSchema row. For those, joinedSched is null and WorkflowSchemaName comes out
        // null, while WorkflowSchemaId still shows the scheduler's own value. A schema id that
        // matches two schema rows gives the scheduler twice.
        return
            scheduler
                .GroupJoin(schedWorkflow,
                            scheduler => scheduler.WorkflowSchemaId,
                            workflowSchema => workflowSchema.Id,
                            (scheduler, schedWorkflow) => new { scheduler, schedWorkflow })
                .SelectMany(_ => _.schedWorkflow.DefaultIfEmpty(),
                            (_, joinedSched) => new SchedulerCustomQueryResultItem
                            {
                                Id = _.scheduler.Id,
                                AccessGroupId = _.scheduler.AccessGroupId,
                                AuthorTimeZoneOffset = _.scheduler.AuthorTimeZoneOffset,
                                IsActive = _.scheduler.IsActive,
                                WorkflowSchemaId = _.scheduler.WorkflowSchemaId,
                                WorkflowSchemaName = joinedSched.Name,
                                JobId = _.scheduler.JobId,
                                WorkDefinitionId = _.scheduler.WorkDefinitionId,
                                WorkDefinitionName = _.scheduler.WorkDefinition.Name,
                                ScheduleDefinition = _.scheduler.ScheduleDefinition,
                                AccessGroup = _.scheduler.AccessGroup,
                                CreatedOn = _.scheduler.CreatedOn,
                                ModifiedOn = _.scheduler.ModifiedOn
                            });
    }
}
