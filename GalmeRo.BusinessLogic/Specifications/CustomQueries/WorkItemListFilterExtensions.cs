/*
 * Turns a work item list filter into one specification by starting from a match-all condition and
 * adding one And for each criterion that is set, in a fixed order. The typed filter fields come
 * first, then the search text, then each fast filter found in FastFilters. The resulting chain is
 * turned into a single lambda for Where.
 */
using System;
using System.Linq.Expressions;
using Master.Common;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Specifications.CustomQueries;

/// <summary>
/// Builds the typed filter of the work item list: the work definition, work queue and work item
/// of the filter itself, the search text, and the fast filters of the list's columns. With nothing
/// set, every row matches.
/// </summary>
public static class WorkItemListFilterExtensions
{
    public static Expression<Func<WorkItemCustomQueryResultItem, bool>> ToExpression(this WorkItemFilter filter, IDateTimeProvider dateTimeProvider)
    {
        return filter.ToSpecifications(dateTimeProvider).ToExpression();
    }

    public static FilterSpecification<WorkItemCustomQueryResultItem> ToSpecifications(this WorkItemFilter filter, IDateTimeProvider dateTimeProvider)
    {
        FilterSpecification<WorkItemCustomQueryResultItem> spec = new EmptyFilterSpecification<WorkItemCustomQueryResultItem>();

        if (filter.WorkItemId.HasValue)
        {
            spec = spec.And(new IdLookupSpecification<WorkItemCustomQueryResultItem>(filter.WorkItemId));
        }

        if (filter.WorkDefinitionId.HasValue)
        {
            spec = spec.And(new WorkItemListWorkDefinitionFilterSpecification(filter.WorkDefinitionId.Value));
        }

        if (filter.WorkQueueId.HasValue)
        {
            spec = spec.And(new WorkItemListWorkQueueFilterSpecification(filter.WorkQueueId.Value));
        }

        // An empty or null search term adds no condition, so a bare '%%' pattern never reaches the
        // query.
        if (!string.IsNullOrEmpty(filter.SearchTerm))
        {
            spec = spec.And(new WorkItemListSearchTermFilterSpecification(filter.SearchTerm));
        }

        if (filter.FastFilters.TryGetValue(FilterElements.WorkStatus, out WorkStatus status))
        {
            spec = spec.And(new WorkItemListStatusFilterSpecification(status));
        }

        if (filter.FastFilters.TryGetValue(FilterElements.StartType, out StartType startType))
        {
            spec = spec.And(new WorkItemListStartTypeFilterSpecification(startType));
        }

        if (filter.FastFilters.TryGetValue(FilterElements.Period, out Period period))
        {
            // The start date is fixed when the specification is built, with the helper's default
            // offset of 0, so it is UTC. AllTime gives DateTime.MinValue, which no entry time
            // precedes.
            spec = spec.And(new WorkItemListPeriodFilterSpecification(PeriodTargetDateHelper.ToStartDate(period, dateTimeProvider)));
        }

        if (filter.FastFilters.TryGetValue(FilterElements.User, out string userId))
        {
            spec = spec.And(new WorkItemListUserFilterSpecification(userId));
        }

        // The work definition can be set both in the filter and as a fast filter; both conditions
        // are then applied, so two different ids match no row.
        if (filter.FastFilters.TryGetValue(FilterElements.WorkDefinition, out long workDefinitionId))
        {
            spec = spec.And(new WorkItemListWorkDefinitionFilterSpecification(workDefinitionId));
        }

        // The Queue fast filter compares DataQueueId, while filter.WorkQueueId above compares
        // WorkQueueId.
        if (filter.FastFilters.TryGetValue(FilterElements.Queue, out long dataQueueId))
        {
            spec = spec.And(new WorkItemListDataQueueFilterSpecification(dataQueueId));
        }

        if (filter.FastFilters.TryGetValue(FilterElements.Agent, out long agentId))
        {
            spec = spec.And(new WorkItemListAgentFilterSpecification(agentId));
        }

        return spec;
    }
}
