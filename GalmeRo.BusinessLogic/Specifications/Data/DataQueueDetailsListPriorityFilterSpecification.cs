/*
 * Keeps data queue items with the given priority. The item holds Priority as an int, so the enum
 * is cast to its number first: a priority whose value is 2 matches Priority 2.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Specifications.Data;

public sealed class DataQueueDetailsListPriorityFilterSpecification : FilterSpecification<DataQueueItemModel>
{
    private readonly QueueItemPriority _priority;

    public DataQueueDetailsListPriorityFilterSpecification(QueueItemPriority priority)
    {
        _priority = priority;
    }

    public override Expression<Func<DataQueueItemModel, bool>> ToExpression()
    {
        return item => item.Priority == (int)_priority;
    }
}
