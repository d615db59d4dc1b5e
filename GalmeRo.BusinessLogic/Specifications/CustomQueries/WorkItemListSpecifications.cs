/*
 * Holds the single conditions of the work item list query, one class per condition over
 * WorkItemCustomQueryResultItem. Each class keeps its value in a readonly field set by the
 * constructor, and its lambda reads that field, so Entity Framework sends the value as a query
 * parameter rather than as a literal. The search term class ORs LIKE tests over five name columns;
 * every other class is a single equality, except the period one, which is a lower bound.
 */
using System;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Specifications.CustomQueries;

/// <summary>
/// Matches work items whose work definition, queue, agent or launching user name contains the term.
/// LIKE wildcards in the term are not escaped.
/// </summary>
public sealed class WorkItemListSearchTermFilterSpecification : FilterSpecification<WorkItemCustomQueryResultItem>
{
    private readonly string _searchTerm;

    public WorkItemListSearchTermFilterSpecification(string searchTerm)
    {
        _searchTerm = searchTerm;
    }

    public override Expression<Func<WorkItemCustomQueryResultItem, bool>> ToExpression()
    {
        // Example: the term abc gives %abc%, which matches any name containing abc, such as xabcy.
        var searchPattern = "%" + _searchTerm + "%";

        // A row matches when any one of the five names contains the term; a null name counts as no
        // match for that column.
        return item => (item.WorkDefinitionName != null && EF.Functions.Like(item.WorkDefinitionName, searchPattern))
                       || (item.WorkQueueName != null && EF.Functions.Like(item.WorkQueueName, searchPattern))
                       || (item.DataQueueName != null && EF.Functions.Like(item.DataQueueName, searchPattern))
                       || (item.AgentName != null && EF.Functions.Like(item.AgentName, searchPattern))
                       || (item.UserLaunchName != null && EF.Functions.Like(item.UserLaunchName, searchPattern));
    }
}

public sealed class WorkItemListStatusFilterSpecification : FilterSpecification<WorkItemCustomQueryResultItem>
{
    private readonly WorkStatus _status;

    public WorkItemListStatusFilterSpecification(WorkStatus status)
    {
        _status = status;
    }

    public override Expression<Func<WorkItemCustomQueryResultItem, bool>> ToExpression()
    {
        return item => item.WorkStatus == _status;
    }
}

public sealed class WorkItemListStartTypeFilterSpecification : FilterSpecification<WorkItemCustomQueryResultItem>
{
    private readonly StartType _startType;

    public WorkItemListStartTypeFilterSpecification(StartType startType)
    {
        _startType = startType;
    }

    public override Expression<Func<WorkItemCustomQueryResultItem, bool>> ToExpression()
    {
        return item => item.StartType == _startType;
    }
}

/// <summary>
/// Matches work items that entered the queue at or after the start date (UTC).
/// </summary>
public sealed class WorkItemListPeriodFilterSpecification : FilterSpecification<WorkItemCustomQueryResultItem>
{
    /// <summary>
    /// Compared as is with EntryTime; no time zone conversion happens here, so callers pass a UTC
    /// value.
    /// </summary>
    private readonly DateTime _startDate;

    public WorkItemListPeriodFilterSpecification(DateTime startDate)
    {
        _startDate = startDate;
    }

    public override Expression<Func<WorkItemCustomQueryResultItem, bool>> ToExpression()
    {
        // The bound is inclusive: an item that entered exactly at the start date is kept. With
        // DateTime.MinValue as the start, the condition excludes no entry time.
        return item => item.EntryTime >= _startDate;
    }
}

public sealed class WorkItemListUserFilterSpecification : FilterSpecification<WorkItemCustomQueryResultItem>
{
    private readonly string _userId;

    public WorkItemListUserFilterSpecification(string userId)
    {
        _userId = userId;
    }

    public override Expression<Func<WorkItemCustomQueryResultItem, bool>> ToExpression()
    {
        // Compares the launching user's id as a string with ==, an exact whole-value match, unlike
        // the search term's LIKE.
        return item => item.UserLaunchId == _userId;
    }
}

public sealed class WorkItemListWorkDefinitionFilterSpecification : FilterSpecification<WorkItemCustomQueryResultItem>
{
    private readonly long _workDefinitionId;

    public WorkItemListWorkDefinitionFilterSpecification(long workDefinitionId)
    {
        _workDefinitionId = workDefinitionId;
    }

    public override Expression<Func<WorkItemCustomQueryResultItem, bool>> ToExpression()
    {
        // Used both for filter.WorkDefinitionId and for the WorkDefinition fast filter of the
        // list.
        return item => item.WorkDefinitionId == _workDefinitionId;
    }
}

public sealed class WorkItemListWorkQueueFilterSpecification : FilterSpecification<WorkItemCustomQueryResultItem>
{
    private readonly long _workQueueId;

    public WorkItemListWorkQueueFilterSpecification(long workQueueId)
    {
        _workQueueId = workQueueId;
    }

    public override Expression<Func<WorkItemCustomQueryResultItem, bool>> ToExpression()
    {
        // Matches the work queue the item belongs to; the data queue has its own column and class
        // below.
        return item => item.WorkQueueId == _workQueueId;
    }
}

public sealed class WorkItemListDataQueueFilterSpecification : FilterSpecification<WorkItemCustomQueryResultItem>
{
    private readonly long _dataQueueId;

    public WorkItemListDataQueueFilterSpecification(long dataQueueId)
    {
        _dataQueueId = dataQueueId;
    }

    public override Expression<Func<WorkItemCustomQueryResultItem, bool>> ToExpression()
    {
        // Matched by the Queue fast filter of the list.
        return item => item.DataQueueId == _dataQueueId;
    }
}

public sealed class WorkItemListAgentFilterSpecification : FilterSpecification<WorkItemCustomQueryResultItem>
{
    private readonly long _agentId;

    public WorkItemListAgentFilterSpecification(long agentId)
    {
        _agentId = agentId;
    }

    public override Expression<Func<WorkItemCustomQueryResultItem, bool>> ToExpression()
    {
        // Matches items assigned to one agent by id.
        return item => item.AgentId == _agentId;
    }
}
