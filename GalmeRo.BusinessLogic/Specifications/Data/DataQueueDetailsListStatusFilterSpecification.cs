/*
 * Keeps items with the given status. Both sides are cast to int, so the two values are compared by
 * number rather than by name.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Specifications.Data;

public sealed class DataQueueDetailsListStatusFilterSpecification : FilterSpecification<DataQueueItemModel>
{
    private readonly QueueItemStatus _status;

    public DataQueueDetailsListStatusFilterSpecification(QueueItemStatus status)
    {
        _status = status;
    }

    public override Expression<Func<DataQueueItemModel, bool>> ToExpression()
    {
        return item => (int)item.Status == (int)_status;
    }
}
