/*
 * Keeps data queue items created at or after the given date; the bound is inclusive, so an item
 * created exactly at _dateFrom is kept.
 */
using System.Linq.Expressions;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Specifications.Data;

public sealed class DataQueueDetailsListPeriodFilterSpecification : FilterSpecification<DataQueueItemModel>
{
    private readonly DateTime _dateFrom;

    public DataQueueDetailsListPeriodFilterSpecification(DateTime dateFrom)
    {
        _dateFrom = dateFrom;
    }

    public override Expression<Func<DataQueueItemModel, bool>> ToExpression()
    {
        return item => item.CreationTime >= _dateFrom;
    }
}
