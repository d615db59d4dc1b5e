/*
 * Turns a work queue list filter into one composed specification over WorkQueueViewModel rows, and
 * ToExpression collapses that into a single predicate. Starting from an empty specification, it
 * ANDs a queue id match, a search term match and an access group fast filter, each only when
 * present.
 */
namespace GalmeRo.BusinessLogic.Specifications.Works;

using Common;
using Common.Extensions;
using Common.Filters.Models.Filters;
using Common.Models.Enums;
using Common.ViewModels;

public static class WorkQueueListFilterExtensions
{
    public static Expression<Func<WorkQueueViewModel, bool>> ToExpression(this WorkQueueListFilter filter)
    {
        return filter.ToSpecifications().ToExpression();
    }

    public static FilterSpecification<WorkQueueViewModel> ToSpecifications(this WorkQueueListFilter filter)
    {
        FilterSpecification<WorkQueueViewModel> specification = new EmptyFilterSpecification<WorkQueueViewModel>();

        if (filter.WorkQueueId.HasValue)
        {
            specification = specification.And(new WorkQueueListWorkQueueIdFilterSpecification(filter.WorkQueueId.Value));
        }

        if (!string.IsNullOrEmpty(filter.SearchTerm))
        {
            specification = specification.And(new WorkQueueListSearchTermFilterSpecification(filter.SearchTerm));
        }

        // When the fast filters give no access group value, the criterion is left out.
        if (filter.FastFilters.TryGetValue<long>(FilterElements.AccessGroup, out var accessGroupValue))
        {
            specification = specification.And(new WorkQueueListAccessGroupFilterSpecification(accessGroupValue));
        }

        return specification;
    }
}
