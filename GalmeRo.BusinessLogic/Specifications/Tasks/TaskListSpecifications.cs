/*
 * Single-criterion filters over task query rows, one class per criterion: free-text search over
 * four text columns, attached agent, status, access group, project and queue. Each class stores
 * its value in a readonly field set by its constructor and returns a fresh lambda from
 * ToExpression that EF Core can translate.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Specifications.Tasks;

/// <summary>
/// Matches tasks whose name, description, project or queue name contains the term. LIKE wildcards
/// in the term are not escaped.
/// </summary>
public sealed class TaskListSearchTermFilterSpecification : FilterSpecification<TaskCustomQueryResultItem>
{
    private readonly string _searchTerm;

    public TaskListSearchTermFilterSpecification(string searchTerm)
    {
        _searchTerm = searchTerm;
    }

    public override Expression<Func<TaskCustomQueryResultItem, bool>> ToExpression()
    {
        // The pattern is built once per ToExpression call and captured by the lambda, so all four
        // LIKE tests share it; for "inv" it is "%inv%".
        var searchPattern = "%" + _searchTerm + "%";

        // Each column is checked for null before LIKE, so a row is judged on whichever of its
        // columns have values, and a row where all four are null never matches.
        return item => (item.Name != null && EF.Functions.Like(item.Name, searchPattern))
                       || (item.Description != null && EF.Functions.Like(item.Description, searchPattern))
                       || (item.ProjectName != null && EF.Functions.Like(item.ProjectName, searchPattern))
                       || (item.QueueName != null && EF.Functions.Like(item.QueueName, searchPattern));
    }
}

/// <summary>
/// Matches tasks that have the given agent attached.
/// </summary>
public sealed class TaskListAgentFilterSpecification : FilterSpecification<TaskCustomQueryResultItem>
{
    private readonly int _agentId;

    public TaskListAgentFilterSpecification(int agentId)
    {
        _agentId = agentId;
    }

    public override Expression<Func<TaskCustomQueryResultItem, bool>> ToExpression()
    {
        // True when at least one attached agent has the id; a task with no agents never matches,
        // and one with several matches on any of them.
        return item => item.Agents.Any(a => a.Id == _agentId);
    }
}

/// <summary>
/// Matches tasks whose current status is the given one; tasks without a status never match.
/// </summary>
public sealed class TaskListStatusFilterSpecification : FilterSpecification<TaskCustomQueryResultItem>
{
    private readonly WorkStatus _status;

    public TaskListStatusFilterSpecification(WorkStatus status)
    {
        _status = status;
    }

    public override Expression<Func<TaskCustomQueryResultItem, bool>> ToExpression()
    {
        return item => item.Status == _status;
    }
}

/// <summary>
/// Keeps tasks whose AccessGroupId equals the given int id.
/// </summary>
public sealed class TaskListAccessGroupFilterSpecification : FilterSpecification<TaskCustomQueryResultItem>
{
    private readonly int _accessGroupId;

    public TaskListAccessGroupFilterSpecification(int accessGroupId)
    {
        _accessGroupId = accessGroupId;
    }

    public override Expression<Func<TaskCustomQueryResultItem, bool>> ToExpression()
    {
        return item => item.AccessGroupId == _accessGroupId;
    }
}

/// <summary>
/// Matches by ProjectId, not by the ProjectName that the search term checks.
/// </summary>
public sealed class TaskListProjectFilterSpecification : FilterSpecification<TaskCustomQueryResultItem>
{
    private readonly int _projectId;

    public TaskListProjectFilterSpecification(int projectId)
    {
        _projectId = projectId;
    }

    public override Expression<Func<TaskCustomQueryResultItem, bool>> ToExpression()
    {
        return item => item.ProjectId == _projectId;
    }
}

/// <summary>
/// Matches by QueueId, not by the QueueName that the search term checks.
/// </summary>
public sealed class TaskListTaskQueueFilterSpecification : FilterSpecification<TaskCustomQueryResultItem>
{
    private readonly int _queueId;

    public TaskListTaskQueueFilterSpecification(int queueId)
    {
        _queueId = queueId;
    }

    public override Expression<Func<TaskCustomQueryResultItem, bool>> ToExpression()
    {
        return item => item.QueueId == _queueId;
    }
}
