/*
 * Turns a TaskListFilter into one predicate over TaskCustomQueryResultItem rows. ToSpecifications
 * starts from an EmptyFilterSpecification, adds the search term when it is non-empty, then adds
 * one specification for each fast filter present: agent, work status, access group, project and
 * queue. Each is chained with And, so a task must satisfy every supplied criterion. ToExpression
 * returns the resulting expression tree.
 */
using System;
using System.Linq.Expressions;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Specifications.Tasks;

public static class TaskListFilterExtensions
{
    /// <summary>
    /// Shortcut that builds the specifications and renders them in one call.
    /// </summary>
    public static Expression<Func<TaskCustomQueryResultItem, bool>> ToExpression(this TaskListFilter filter)
    {
        return filter.ToSpecifications().ToExpression();
    }

    public static FilterSpecification<TaskCustomQueryResultItem> ToSpecifications(this TaskListFilter filter)
    {
        // Seed value, so each optional criterion below can be chained with And whether or not an
        // earlier one was added.
        FilterSpecification<TaskCustomQueryResultItem> spec = new EmptyFilterSpecification<TaskCustomQueryResultItem>();

        if (!string.IsNullOrEmpty(filter.SearchTerm))
        {
            spec = spec.And(new TaskListSearchTermFilterSpecification(filter.SearchTerm));
        }

        if (filter.FastFilters.TryGetValue(FilterElements.Agent, out int agentId))
        {
            spec = spec.And(new TaskListAgentFilterSpecification(agentId));
        }

        // WorkStatus is read back as the enum; a missing key leaves status unfiltered.
        if (filter.FastFilters.TryGetValue(FilterElements.WorkStatus, out WorkStatus status))
        {
            spec = spec.And(new TaskListStatusFilterSpecification(status));
        }

        if (filter.FastFilters.TryGetValue(FilterElements.AccessGroup, out int accessGroupId))
        {
            spec = spec.And(new TaskListAccessGroupFilterSpecification(accessGroupId));
        }

        if (filter.FastFilters.TryGetValue(FilterElements.Project, out int projectId))
        {
            spec = spec.And(new TaskListProjectFilterSpecification(projectId));
        }

        if (filter.FastFilters.TryGetValue(FilterElements.Queue, out int queueId))
        {
            spec = spec.And(new TaskListTaskQueueFilterSpecification(queueId));
        }

        return spec;
    }
}
