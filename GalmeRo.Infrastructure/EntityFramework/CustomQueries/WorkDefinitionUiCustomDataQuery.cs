/*
 * Builds the UI list of work definitions and limits each definition's recent work items to the
 * success period the current user saved in TableSettings for this list. GetSuccessPeriodThreshold
 * turns that setting into a UTC cut-off before the query is built, and the query then compares
 * ExecutionEndTime with it.
 */
using Microsoft.FeatureManagement;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal sealed class WorkDefinitionUiCustomDataQuery : CustomDataQueryBase<WorkDefinitionUiQueryResultItem>
{
    public WorkDefinitionUiCustomDataQuery(IFeatureManager featureManager)
    : base(featureManager)
    {
    }

    /// <summary>
    /// Lists the work definitions that are not deleted with their last work item (the one with the
    /// highest id), project, work queue and their last ten finished work items within the success
    /// period the user chose for this list.
    /// </summary>
    protected override IQueryable<WorkDefinitionUiQueryResultItem> QueryInternal()
    {
        // Computed once, outside the expression, so the query carries a fixed value. A null
        // threshold makes the first half of the OR true and leaves the recent items unfiltered.
        var successPeriodThreshold = GetSuccessPeriodThreshold();

        // StatusTime takes the latest work item's end time and falls back to its start time while
        // the item has not ended. With a threshold set, recent items whose ExecutionEndTime is
        // null are left out, because a comparison with null is false.
        return _dbContext.Set<WorkDefinition>()
            .Where(workDefinition => !workDefinition.IsDeleted)
            .Select(workDefinition => new
            {
                workDefinition,
                lastWorkItem = workDefinition.WorkItems.OrderByDescending(workItem => workItem.Id).FirstOrDefault()
            })
            .Select(joined => new WorkDefinitionUiQueryResultItem
            {
                Id = joined.workDefinition.Id,
                Name = joined.workDefinition.Name,
                Description = joined.workDefinition.Description,
                ProjectId = joined.workDefinition.ProjectId,
                ProjectName = joined.workDefinition.Project.Name,
                QueueId = joined.workDefinition.WorkQueueId,
                QueueName = joined.workDefinition.WorkQueue.Name,
                CurrentWorkItemId = (long?)joined.lastWorkItem.Id,
                Status = (WorkStatus?)joined.lastWorkItem.WorkStatus,
                StatusTime = joined.lastWorkItem.ExecutionEndTime ?? joined.lastWorkItem.ExecutionStartTime,
                AccessGroupId = joined.workDefinition.AccessGroupId,
                AccessGroupName = joined.workDefinition.AccessGroup.Name,
                RelatedAgentGroupIds = joined.workDefinition.AgentGroupIds,
                Last10WorkItems = _dbContext.Set<Last10WorkItemsByWorkDefinitionViewModel>()
                    .Where(workItem => workItem.WorkDefinitionId == joined.workDefinition.Id
                                       && (successPeriodThreshold == null || workItem.ExecutionEndTime >= successPeriodThreshold))
                    .ToList()
            });
    }

    /// <summary>
    /// Returns null, meaning no time limit, when there is no user, no saved setting, or a period
    /// not listed in the switch.
    /// </summary>
    private DateTime? GetSuccessPeriodThreshold()
    {
        string? userId = _user?.Id;

        if (string.IsNullOrEmpty(userId))
            return null;

        // Settings rows are keyed by this enum member's name as text, matched against
        // ControllerName.
        string listName = Sections.WorkDefinition.ToString();

        // FirstOrDefault on the nullable projection gives null both when the user has no settings
        // row and when SuccessPeriod is null.
        PeriodExt? userPeriod = _dbContext.Set<TableSettings>()
            .Where(t => t.UserId == userId && t.ControllerName == listName)
            .Select(t => t.SuccessPeriod)
            .FirstOrDefault();

        if (!userPeriod.HasValue)
            return null;

        DateTime utcNow = DateTime.UtcNow;
        // Today is local midnight converted to UTC: on a server at UTC+2 it is 22:00 UTC of the
        // previous day. The other periods count back from the single utcNow read, so Week is
        // utcNow minus seven days.
        return userPeriod.Value switch
        {
            PeriodExt.Hour         => utcNow.AddHours(-1),
            PeriodExt.Today        => DateTime.Today.ToUniversalTime(),
            PeriodExt.Day          => utcNow.AddDays(-1),
            PeriodExt.Week         => utcNow.AddDays(-7),
            PeriodExt.Last30days   => utcNow.AddDays(-30),
            _                      => null,
        };
    }
}
