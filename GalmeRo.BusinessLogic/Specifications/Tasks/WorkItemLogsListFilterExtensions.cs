/*
 * Builds the work-item log predicate over WorkItemLogCustomQueryResultItem rows, together with the
 * single-column specifications it composes. When the filter carries a WorkItemId, the result is
 * only that id match, and the search term and fast filters are ignored. Otherwise the search term
 * and each present fast filter (period, agent, log level, work definition, project) are chained
 * with And. Each specification holds its value in a readonly field and returns a lambda that tests
 * one member.
 */
using System;
using System.Linq.Expressions;
using Master.Common;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Enums;
using Microsoft.EntityFrameworkCore;
using System.Collections.Concurrent;

namespace GalmeRo.BusinessLogic.Specifications.Tasks;

public static class WorkItemLogsListFilterExtensions
{
    public static Expression<Func<WorkItemLogCustomQueryResultItem, bool>> ToExpression(this WorkItemLogListFilter filter, IDateTimeProvider dateTimeProvider, int clientTimeZoneOffset)
    {
        return filter.ToSpecifications(dateTimeProvider, clientTimeZoneOffset).ToExpression();
    }

    public static FilterSpecification<WorkItemLogCustomQueryResultItem> ToSpecifications(this WorkItemLogListFilter filter, IDateTimeProvider dateTimeProvider, int clientTimeZoneOffset)
    {
        FilterSpecification<WorkItemLogCustomQueryResultItem> spec = new EmptyFilterSpecification<WorkItemLogCustomQueryResultItem>();

        // A work-item id takes precedence over every other criterion.
        if (filter.WorkItemId != null)
        {
            spec = spec.And(new WorkItemLogsListWorkItemIdFilterSpecification(filter.WorkItemId.Value));
        }
        else
        {
            // Search term and fast filters apply only when no WorkItemId is given.
            if (!string.IsNullOrEmpty(filter.SearchTerm))
            {
                spec = spec.And(new WorkItemLogsListSearchTermFilterSpecification(filter.SearchTerm));
            }

            if (filter.FastFilters.TryGetValue(FilterElements.Period, out Period period))
            {
                // The start date is resolved once here from dateTimeProvider, so the resulting
                // expression holds a fixed DateTime.
                var date = PeriodTargetDateHelper.ToStartDate(period, dateTimeProvider);
                spec = spec.And(new WorkItemLogsListPeriodFilterSpecification(date));
            }

            // The int id widens to the long constructor parameter; the work definition and project
            // ids below do the same.
            if (filter.FastFilters.TryGetValue(FilterElements.Agent, out int agentId))
            {
                spec = spec.And(new WorkItemLogsListAgentFilterSpecification(agentId));
            }

            if (filter.FastFilters.TryGetValue(FilterElements.LogLevel, out LogLevel logLevel))
            {
                spec = spec.And(new WorkItemLogsListLogLevelsFilterSpecification(logLevel));
            }

            if (filter.FastFilters.TryGetValue(FilterElements.WorkDefinition, out int workDefinitionId))
            {
                spec = spec.And(new WorkItemLogsListWorkDefinitionFilterSpecification(workDefinitionId));
            }

            if (filter.FastFilters.TryGetValue(FilterElements.Project, out int projectId))
            {
                spec = spec.And(new WorkItemLogsListProjectFilterSpecification(projectId));
            }
        }

        return spec;
    }
}

/// <summary>
/// A log entry matches when the term appears in its message, work definition name, project name,
/// agent name or work item id, each tested with SQL LIKE.
/// </summary>
public sealed class WorkItemLogsListSearchTermFilterSpecification : FilterSpecification<WorkItemLogCustomQueryResultItem>
{
    private readonly string _searchTerm;
    public WorkItemLogsListSearchTermFilterSpecification(string searchTerm)
    {
        _searchTerm = searchTerm;
    }

    public override Expression<Func<WorkItemLogCustomQueryResultItem, bool>> ToExpression()
    {
        // The term is wrapped in %, making LIKE a substring test; for example, "err" gives
        // "%err%".
        string pattern = "%" + _searchTerm + "%";
        return logItem => ((logItem.Message != null && EF.Functions.Like(logItem.Message!, pattern)) ||
                           EF.Functions.Like(logItem.WorkDefinitionName, pattern) ||
                           EF.Functions.Like(logItem.ProjectName, pattern) ||
                           EF.Functions.Like(logItem.AgentName, pattern) ||
                           EF.Functions.Like((string)(object)logItem.WorkItemId, pattern));
    }
}

/// <summary>
/// Keeps log entries whose Time is at or after the given start date.
/// </summary>
public sealed class WorkItemLogsListPeriodFilterSpecification : FilterSpecification<WorkItemLogCustomQueryResultItem>
{
    private readonly DateTime _dateFrom;
    public WorkItemLogsListPeriodFilterSpecification(DateTime dateFrom)
    {
        _dateFrom = dateFrom;
    }

    public override Expression<Func<WorkItemLogCustomQueryResultItem, bool>> ToExpression()
    {
        // Inclusive: an entry stamped exactly at _dateFrom matches.
        return item => (item.Time >= _dateFrom);
    }
}

/// <summary>
/// Keeps log entries whose AgentId equals the given id.
/// </summary>
public sealed class WorkItemLogsListAgentFilterSpecification : FilterSpecification<WorkItemLogCustomQueryResultItem>
{
    private readonly long _agentId;
    public WorkItemLogsListAgentFilterSpecification(long agentId)
    {
        _agentId = agentId;
    }

    public override Expression<Func<WorkItemLogCustomQueryResultItem, bool>> ToExpression()
    {
        return item => (item.AgentId == _agentId);
    }
}

/// <summary>
/// Keeps log entries at exactly the given level, not at that level or above.
/// </summary>
public sealed class WorkItemLogsListLogLevelsFilterSpecification : FilterSpecification<WorkItemLogCustomQueryResultItem>
{
    private readonly LogLevel _logLevel;
    public WorkItemLogsListLogLevelsFilterSpecification(LogLevel logLevel)
    {
        _logLevel = logLevel;
    }
    public override Expression<Func<WorkItemLogCustomQueryResultItem, bool>> ToExpression()
    {
        // Both sides are compared as int values of their enums.
        return item => (((int)item.Level) == (int)_logLevel);
    }
}

/// <summary>
/// Keeps log entries whose WorkDefinitionId equals the given id; the project and work item
/// specifications below match by equality the same way.
/// </summary>
public sealed class WorkItemLogsListWorkDefinitionFilterSpecification : FilterSpecification<WorkItemLogCustomQueryResultItem>
{
    private readonly long _workDefinitionId;
    public WorkItemLogsListWorkDefinitionFilterSpecification(long workDefinitionId)
    {
        _workDefinitionId = workDefinitionId;
    }
    public override Expression<Func<WorkItemLogCustomQueryResultItem, bool>> ToExpression()
    {
        return item => (item.WorkDefinitionId == _workDefinitionId);
    }
}

public sealed class WorkItemLogsListProjectFilterSpecification : FilterSpecification<WorkItemLogCustomQueryResultItem>
{
    private readonly long _projectId;
    public WorkItemLogsListProjectFilterSpecification(long projectId)
    {
        _projectId = projectId;
    }
    public override Expression<Func<WorkItemLogCustomQueryResultItem, bool>> ToExpression()
    {
        return item => (item.ProjectId == _projectId);
    }
}
/// <summary>
/// Used alone when the filter names one work item, so only that item's entries remain.
/// </summary>
public sealed class WorkItemLogsListWorkItemIdFilterSpecification : FilterSpecification<WorkItemLogCustomQueryResultItem>
{
    private readonly long _id;
    public WorkItemLogsListWorkItemIdFilterSpecification(long id)
    {
        _id = id;
    }
    public override Expression<Func<WorkItemLogCustomQueryResultItem, bool>> ToExpression()
    {
        return item => (item.WorkItemId == _id);
    }
}
