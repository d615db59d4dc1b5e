/*
 * Keeps data queue items last updated at or after the given date, inclusive. It is the same test
 * as the creation period filter, but applied to UpdateTime.
 */
using System.Linq.Expressions;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Specifications.Data;

public sealed class DataQueueDetailsListUpdatePeriodFilterSpecification : FilterSpecification<DataQueueItemModel>
{
    private readonly DateTime _dateFrom;

    public DataQueueDetailsListUpdatePeriodFilterSpecification(DateTime dateFrom)
    {
        _dateFrom = dateFrom;
    }

    public override Expression<Func<DataQueueItemModel, bool>> ToExpression()
    {
        return item => item.UpdateTime >= _dateFrom;
    }
}
