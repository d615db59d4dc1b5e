/*
 * Condition classes for the work definition lists. The generic set works on any row type derived
 * from WorkDefinitionQueryResultItem, which lets the list and count queries share them. The Ui set
 * repeats the same conditions for WorkDefinitionUiQueryResultItem and uses an agent group test
 * where the generic set tests a single agent. Each class keeps one readonly value from its
 * constructor and returns a fresh lambda from ToExpression.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Specifications.Works;

/// <summary>
/// Matches rows whose name, description, project or queue name contains the term. LIKE wildcards in
/// the term are not escaped.
/// </summary>
public sealed class WorkDefinitionListSearchTermFilterSpecification<T> : FilterSpecification<T>
    where T : WorkDefinitionQueryResultItem
{
    private readonly string _searchTerm;

    public WorkDefinitionListSearchTermFilterSpecification(string searchTerm)
    {
        _searchTerm = searchTerm;
    }

    public override Expression<Func<T, bool>> ToExpression()
    {
        // For "pay" the pattern is "%pay%"; it is built on each call and shared by all four LIKE
        // tests below.
        var searchPattern = "%" + _searchTerm + "%";

        // Null columns are skipped rather than passed to LIKE, so a row matches if any of its
        // non-null columns contains the term, and never if all four are null.
        return item => (item.Name != null && EF.Functions.Like(item.Name, searchPattern))
                       || (item.Description != null && EF.Functions.Like(item.Description, searchPattern))
                       || (item.ProjectName != null && EF.Functions.Like(item.ProjectName, searchPattern))
                       || (item.QueueName != null && EF.Functions.Like(item.QueueName, searchPattern));
    }
}

/// <summary>
/// Equality on Status; the WorkStatus field is read through the closure, so EF Core sends it as a
/// query parameter rather than writing it into the SQL text.
/// </summary>
public sealed class WorkDefinitionListStatusFilterSpecification<T> : FilterSpecification<T>
    where T : WorkDefinitionQueryResultItem
{
    private readonly WorkStatus _status;

    public WorkDefinitionListStatusFilterSpecification(WorkStatus status)
    {
        _status = status;
    }

    public override Expression<Func<T, bool>> ToExpression()
    {
        return item => item.Status == _status;
    }
}

/// <summary>
/// For the id 7, only rows whose AccessGroupId equals 7 pass.
/// </summary>
public sealed class WorkDefinitionListAccessGroupFilterSpecification<T> : FilterSpecification<T>
    where T : WorkDefinitionQueryResultItem
{
    private readonly long _accessGroupId;

    public WorkDefinitionListAccessGroupFilterSpecification(long accessGroupId)
    {
        _accessGroupId = accessGroupId;
    }

    public override Expression<Func<T, bool>> ToExpression()
    {
        return item => item.AccessGroupId == _accessGroupId;
    }
}

/// <summary>
/// Matches by ProjectId, not by the ProjectName that the search term checks.
/// </summary>
public sealed class WorkDefinitionListProjectFilterSpecification<T> : FilterSpecification<T>
    where T : WorkDefinitionQueryResultItem
{
    private readonly long _projectId;

    public WorkDefinitionListProjectFilterSpecification(long projectId)
    {
        _projectId = projectId;
    }

    public override Expression<Func<T, bool>> ToExpression()
    {
        return item => item.ProjectId == _projectId;
    }
}

/// <summary>
/// Matches by QueueId, not by the QueueName that the search term checks.
/// </summary>
public sealed class WorkDefinitionListQueueFilterSpecification<T> : FilterSpecification<T>
    where T : WorkDefinitionQueryResultItem
{
    private readonly long _queueId;

    public WorkDefinitionListQueueFilterSpecification(long queueId)
    {
        _queueId = queueId;
    }

    public override Expression<Func<T, bool>> ToExpression()
    {
        return item => item.QueueId == _queueId;
    }
}

/// <summary>
/// Matches when any element of Agents has the id; rows with an empty Agents collection never match,
/// and a row with several agents matches on any one of them.
/// </summary>
public sealed class WorkDefinitionListAgentFilterSpecification<T> : FilterSpecification<T>
    where T : WorkDefinitionQueryResultItem
{
    private readonly long _agentId;

    public WorkDefinitionListAgentFilterSpecification(long agentId)
    {
        _agentId = agentId;
    }

    public override Expression<Func<T, bool>> ToExpression()
    {
        return item => item.Agents.Any(a => a.Id == _agentId);
    }
}

/// <summary>
/// The same null-guarded search over four columns as the generic class, written against the UI row
/// type.
/// </summary>
public sealed class WorkDefinitionUiListSearchTermFilterSpecification : FilterSpecification<WorkDefinitionUiQueryResultItem>
{
    private readonly string _searchTerm;

    public WorkDefinitionUiListSearchTermFilterSpecification(string searchTerm)
    {
        _searchTerm = searchTerm;
    }

    public override Expression<Func<WorkDefinitionUiQueryResultItem, bool>> ToExpression()
    {
        // For example the term "a_b" becomes "%a_b%", and since _ stands for any single character
        // in LIKE, a name containing "axb" also matches.
        var searchPattern = "%" + _searchTerm + "%";

        return item => (item.Name != null && EF.Functions.Like(item.Name, searchPattern))
                       || (item.Description != null && EF.Functions.Like(item.Description, searchPattern))
                       || (item.ProjectName != null && EF.Functions.Like(item.ProjectName, searchPattern))
                       || (item.QueueName != null && EF.Functions.Like(item.QueueName, searchPattern));
    }
}

/// <summary>
/// Status equality for UI rows, matching the generic status class.
/// </summary>
public sealed class WorkDefinitionUiListStatusFilterSpecification : FilterSpecification<WorkDefinitionUiQueryResultItem>
{
    private readonly WorkStatus _status;

    public WorkDefinitionUiListStatusFilterSpecification(WorkStatus status)
    {
        _status = status;
    }

    public override Expression<Func<WorkDefinitionUiQueryResultItem, bool>> ToExpression()
    {
        return item => item.Status == _status;
    }
}

/// <summary>
/// For the id 7, only UI rows whose AccessGroupId equals 7 pass.
/// </summary>
public sealed class WorkDefinitionUiListAccessGroupFilterSpecification : FilterSpecification<WorkDefinitionUiQueryResultItem>
{
    private readonly long _accessGroupId;

    public WorkDefinitionUiListAccessGroupFilterSpecification(long accessGroupId)
    {
        _accessGroupId = accessGroupId;
    }

    public override Expression<Func<WorkDefinitionUiQueryResultItem, bool>> ToExpression()
    {
        return item => item.AccessGroupId == _accessGroupId;
    }
}

/// <summary>
/// Project equality by id for UI rows.
/// </summary>
public sealed class WorkDefinitionUiListProjectFilterSpecification : FilterSpecification<WorkDefinitionUiQueryResultItem>
{
    private readonly long _projectId;

    public WorkDefinitionUiListProjectFilterSpecification(long projectId)
    {
        _projectId = projectId;
    }

    public override Expression<Func<WorkDefinitionUiQueryResultItem, bool>> ToExpression()
    {
        return item => item.ProjectId == _projectId;
    }
}

/// <summary>
/// Queue equality by id for UI rows.
/// </summary>
public sealed class WorkDefinitionUiListQueueFilterSpecification : FilterSpecification<WorkDefinitionUiQueryResultItem>
{
    private readonly long _queueId;

    public WorkDefinitionUiListQueueFilterSpecification(long queueId)
    {
        _queueId = queueId;
    }

    public override Expression<Func<WorkDefinitionUiQueryResultItem, bool>> ToExpression()
    {
        return item => item.QueueId == _queueId;
    }
}

/// <summary>
/// Contains on RelatedAgentGroupIds becomes a membership test: a row matches when the chosen group
/// is among its related groups, and never when that collection is empty.
/// </summary>
public sealed class WorkDefinitionUiListAgentGroupFilterSpecification : FilterSpecification<WorkDefinitionUiQueryResultItem>
{
    private readonly long _agentGroupId;

    public WorkDefinitionUiListAgentGroupFilterSpecification(long agentGroupId)
    {
        _agentGroupId = agentGroupId;
    }

    public override Expression<Func<WorkDefinitionUiQueryResultItem, bool>> ToExpression()
    {
        return item => item.RelatedAgentGroupIds.Contains(_agentGroupId);
    }
}
