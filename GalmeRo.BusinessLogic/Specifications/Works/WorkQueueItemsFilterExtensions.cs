namespace GalmeRo.BusinessLogic.Specifications.Works;

using Master.Common;
using Common.Models.Enums;
using Abstractions.Models.WorkItem;
using WorkItem = Common.Models.Entities.WorkItem;

/// <summary>
/// Builds the specification for counting the work items of one work queue and work definition.
/// </summary>
public static class WorkQueueItemsFilterExtensions
{
    /// <summary>
    /// None of the filter's fields is a date, so the date provider is not read.
    /// </summary>
    public static Expression<Func<WorkItem, bool>> ToExpression(this WorkQueueItemsFilter filter, IDateTimeProvider dateTimeProvider)
    {
        return filter.ToSpecifications(dateTimeProvider).ToExpression();
    }

    public static FilterSpecification<WorkItem> ToSpecifications(this WorkQueueItemsFilter filter, IDateTimeProvider dateTimeProvider)
    {
        FilterSpecification<WorkItem> specification = new EmptyFilterSpecification<WorkItem>();

        specification = specification.And(new WorkQueueItemsWorkQueueIdFilterSpecification(filter.WorkQueueId));
        specification = specification.And(new WorkQueueItemsWorkDefinitionIdFilterSpecification(filter.WorkDefinitionId));

        if (filter.Statuses != null)
        {
            specification = specification.And(new WorkQueueItemsStatusFilterSpecification(filter.Statuses));
        }

        return specification;
    }
}

public sealed class WorkQueueItemsWorkQueueIdFilterSpecification : FilterSpecification<WorkItem>
{
    private readonly long _workQueueId;

    public WorkQueueItemsWorkQueueIdFilterSpecification(long workQueueId)
    {
        _workQueueId = workQueueId;
    }

    public override Expression<Func<WorkItem, bool>> ToExpression()
    {
        return workItem => workItem.WorkQueueId == _workQueueId;
    }
}

public sealed class WorkQueueItemsWorkDefinitionIdFilterSpecification : FilterSpecification<WorkItem>
{
    private readonly long _workDefinitionId;

    public WorkQueueItemsWorkDefinitionIdFilterSpecification(long workDefinitionId)
    {
        _workDefinitionId = workDefinitionId;
    }

    public override Expression<Func<WorkItem, bool>> ToExpression()
    {
        return workItem => workItem.WorkDefinitionId == _workDefinitionId;
    }
}

/// <summary>
/// Keeps work items in any of the given statuses; an empty array matches none.
/// </summary>
public sealed class WorkQueueItemsStatusFilterSpecification : FilterSpecification<WorkItem>
{
    private readonly WorkStatus[] _statuses;

    public WorkQueueItemsStatusFilterSpecification(WorkStatus[] statuses)
    {
        _statuses = statuses;
    }

    public override Expression<Func<WorkItem, bool>> ToExpression()
    {
        return workItem => _statuses.Contains(workItem.WorkStatus);
    }
}
