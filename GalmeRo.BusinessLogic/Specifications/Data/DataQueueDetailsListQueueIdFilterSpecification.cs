/*
 * Keeps only items of the data queue whose id was passed in, by comparing each item's QueueId with
 * the captured value.
 */
using System.Linq.Expressions;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Specifications.Data;

public sealed class DataQueueDetailsListQueueIdFilterSpecification : FilterSpecification<DataQueueItemModel>
{
    private readonly int _id;

    public DataQueueDetailsListQueueIdFilterSpecification(int id)
    {
        _id = id;
    }

    public override Expression<Func<DataQueueItemModel, bool>> ToExpression()
    {
        return item => item.QueueId == _id;
    }
}
