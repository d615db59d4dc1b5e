/*
 * Keeps work queue rows whose name, any linked license name or access group name contains the
 * search term, using SQL LIKE.
 */
namespace GalmeRo.BusinessLogic.Specifications.Works;

using Common.Constants;
using Common.ViewModels;
using Microsoft.EntityFrameworkCore;

public sealed class WorkQueueListSearchTermFilterSpecification
    : FilterSpecification<WorkQueueViewModel>
{
    private readonly string _searchTerm;

    public WorkQueueListSearchTermFilterSpecification(string searchTerm)
    {
        _searchTerm = searchTerm;
    }

    public override Expression<Func<WorkQueueViewModel, bool>> ToExpression()
    {
        // The term is wrapped in % so that it matches anywhere in the text.
        var pattern = $"%{_searchTerm}%";

        // A null queue name is skipped, and the access group name is tested only when
        // AccessGroupId is set.
        return item =>
            (item.Name != null && EF.Functions.Like(item.Name, pattern)) ||
            item.Licenses.Any(x => EF.Functions.Like(x.Name, pattern)) ||
            (item.AccessGroupId != null && EF.Functions.Like(item.AccessGroupName, pattern));
    }
}
