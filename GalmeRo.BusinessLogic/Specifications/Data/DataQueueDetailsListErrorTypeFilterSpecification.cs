/*
 * Keeps only data queue items whose ErrorType equals the error type given to the constructor; the
 * value is captured in the expression tree and compared when the query runs.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Specifications.Data;

public sealed class DataQueueDetailsListErrorTypeFilterSpecification : FilterSpecification<DataQueueItemModel>
{
    private readonly QueueItemErrorType _errorType;

    public DataQueueDetailsListErrorTypeFilterSpecification(QueueItemErrorType errorType)
    {
        _errorType = errorType;
    }

    public override Expression<Func<DataQueueItemModel, bool>> ToExpression()
    {
        return item => item.ErrorType == _errorType;
    }
}
