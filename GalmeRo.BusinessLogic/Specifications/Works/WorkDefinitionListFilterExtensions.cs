/*
 * Turns the two work definition list filters into expressions over their query rows. The generic
 * ToSpecifications serves both the list rows and the count rows, so the list and its total count
 * are filtered along one code path. The UI filter has its own chain over the UI row type. Each
 * chain starts from an empty specification and adds one And condition per set criterion, in a
 * fixed order.
 */
using System;
using System.Linq.Expressions;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Specifications.Works;

/// <summary>
/// Builds the typed filters of the work definition lists from the search text and the fast
/// filters of their columns (work status, access group, project, work queue, and agent or agent
/// group). With nothing set, every row matches.
/// </summary>
public static class WorkDefinitionListFilterExtensions
{
    public static Expression<Func<WorkDefinitionQueryResultItem, bool>> ToExpression(this WorkDefinitionListFilter filter)
    {
        return filter.ToSpecifications<WorkDefinitionQueryResultItem>().ToExpression();
    }

    /// <summary>
    /// The same conditions as ToExpression, over the rows of the count query.
    /// </summary>
    public static Expression<Func<WorkDefinitionCountQueryResultItem, bool>> ToCountExpression(this WorkDefinitionListFilter filter)
    {
        // WorkDefinitionCountQueryResultItem satisfies the T constraint, so the count goes through
        // the same generic chain, and a condition added there reaches both queries at once.
        return filter.ToSpecifications<WorkDefinitionCountQueryResultItem>().ToExpression();
    }

    /// <summary>
    /// The constraint lets every condition class read the shared columns of
    /// WorkDefinitionQueryResultItem, whatever the concrete row type.
    /// </summary>
    public static FilterSpecification<T> ToSpecifications<T>(this WorkDefinitionListFilter filter)
        where T : WorkDefinitionQueryResultItem
    {
        FilterSpecification<T> spec = new EmptyFilterSpecification<T>();

        // A null or empty term adds nothing; any other term, even one space, adds the four-column
        // LIKE search.
        if (!string.IsNullOrEmpty(filter.SearchTerm))
        {
            spec = spec.And(new WorkDefinitionListSearchTermFilterSpecification<T>(filter.SearchTerm));
        }

        // Only elements that TryGetValue finds in FastFilters add a condition; the others leave
        // their column unfiltered.
        if (filter.FastFilters.TryGetValue(FilterElements.WorkStatus, out WorkStatus status))
        {
            spec = spec.And(new WorkDefinitionListStatusFilterSpecification<T>(status));
        }

        // The access group, project, queue and agent ids are all read as long and passed unchanged
        // to their condition classes.
        if (filter.FastFilters.TryGetValue(FilterElements.AccessGroup, out long accessGroupId))
        {
            spec = spec.And(new WorkDefinitionListAccessGroupFilterSpecification<T>(accessGroupId));
        }

        if (filter.FastFilters.TryGetValue(FilterElements.Project, out long projectId))
        {
            spec = spec.And(new WorkDefinitionListProjectFilterSpecification<T>(projectId));
        }

        if (filter.FastFilters.TryGetValue(FilterElements.WorkQueue, out long queueId))
        {
            spec = spec.And(new WorkDefinitionListQueueFilterSpecification<T>(queueId));
        }

        // This chain filters by a single agent through the Agents collection; the UI chain below
        // reads AgentGroup instead.
        if (filter.FastFilters.TryGetValue(FilterElements.Agent, out long agentId))
        {
            spec = spec.And(new WorkDefinitionListAgentFilterSpecification<T>(agentId));
        }

        return spec;
    }

    public static Expression<Func<WorkDefinitionUiQueryResultItem, bool>> ToExpression(this WorkDefinitionUiListFilter filter)
    {
        return filter.ToSpecifications().ToExpression();
    }

    /// <summary>
    /// Follows the generic chain step for step except for the last criterion, and uses the Ui
    /// condition classes built for WorkDefinitionUiQueryResultItem.
    /// </summary>
    public static FilterSpecification<WorkDefinitionUiQueryResultItem> ToSpecifications(this WorkDefinitionUiListFilter filter)
    {
        FilterSpecification<WorkDefinitionUiQueryResultItem> spec = new EmptyFilterSpecification<WorkDefinitionUiQueryResultItem>();

        if (!string.IsNullOrEmpty(filter.SearchTerm))
        {
            spec = spec.And(new WorkDefinitionUiListSearchTermFilterSpecification(filter.SearchTerm));
        }

        if (filter.FastFilters.TryGetValue(FilterElements.WorkStatus, out WorkStatus status))
        {
            spec = spec.And(new WorkDefinitionUiListStatusFilterSpecification(status));
        }

        if (filter.FastFilters.TryGetValue(FilterElements.AccessGroup, out long accessGroupId))
        {
            spec = spec.And(new WorkDefinitionUiListAccessGroupFilterSpecification(accessGroupId));
        }

        if (filter.FastFilters.TryGetValue(FilterElements.Project, out long projectId))
        {
            spec = spec.And(new WorkDefinitionUiListProjectFilterSpecification(projectId));
        }

        if (filter.FastFilters.TryGetValue(FilterElements.WorkQueue, out long queueId))
        {
            spec = spec.And(new WorkDefinitionUiListQueueFilterSpecification(queueId));
        }

        // The chosen agent group id is matched against each row's related agent group ids.
        if (filter.FastFilters.TryGetValue(FilterElements.AgentGroup, out long agentGroupId))
        {
            spec = spec.And(new WorkDefinitionUiListAgentGroupFilterSpecification(agentGroupId));
        }

        return spec;
    }
}
