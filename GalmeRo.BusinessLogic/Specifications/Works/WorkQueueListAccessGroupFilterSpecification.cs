/*
 * Keeps work queue rows that belong to one access group, as chosen in the access group fast
 * filter.
 */
namespace GalmeRo.BusinessLogic.Specifications.Works;

using Common.ViewModels;

public sealed class WorkQueueListAccessGroupFilterSpecification
    : FilterSpecification<WorkQueueViewModel>
{
    private readonly long _accessGroupId;

    public WorkQueueListAccessGroupFilterSpecification(long accessGroupId)
    {
        _accessGroupId = accessGroupId;
    }

    public override Expression<Func<WorkQueueViewModel, bool>> ToExpression()
    {
        // Rows without an access group never match this equality.
        return item => item.AccessGroupId == _accessGroupId;
    }
}
