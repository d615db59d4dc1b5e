/*
 * Builds the predicate for the data queue list. It starts from an empty specification and uses And
 * to add a search piece when the term is non-empty and an access group piece when that fast filter
 * yields an int id.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.BusinessLogic.Specifications.Processes;

namespace GalmeRo.BusinessLogic.Specifications.Data;

public static class DataQueueListFilterExtensions
{
    public static Expression<Func<DataQueue, bool>> ToExpression(this DataQueueListFilter filter)
    {
        return filter.ToSpecifications().ToExpression();
    }

    public static FilterSpecification<DataQueue> ToSpecifications(this DataQueueListFilter filter)
    {
        FilterSpecification<DataQueue> specification = new EmptyFilterSpecification<DataQueue>();
        if (!string.IsNullOrEmpty(filter.SearchTerm)) specification = specification.And(new DataQueueListSpecifications(filter.SearchTerm));

        // The group id is read as an int here and compared with AccessGroupId in
        // DataQueueListGroupFilterSpecification.
        if (filter.FastFilters.TryGetValue(FilterElements.AccessGroup, out int groupId)) specification = specification.And(new DataQueueListGroupFilterSpecification(groupId));

        return specification;
    }
}
