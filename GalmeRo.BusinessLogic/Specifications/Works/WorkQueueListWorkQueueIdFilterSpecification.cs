/*
 * Keeps only the work queue whose Id equals the given id, as chosen by the filter's own work queue
 * id.
 */
namespace GalmeRo.BusinessLogic.Specifications.Works;

using Common.ViewModels;

public sealed class WorkQueueListWorkQueueIdFilterSpecification
    : FilterSpecification<WorkQueueViewModel>
{
    private readonly long _workQueueId;

    public WorkQueueListWorkQueueIdFilterSpecification(long workQueueId)
    {
        _workQueueId = workQueueId;
    }

    public override Expression<Func<WorkQueueViewModel, bool>> ToExpression()
    {
        return item => item.Id == _workQueueId;
    }
}
