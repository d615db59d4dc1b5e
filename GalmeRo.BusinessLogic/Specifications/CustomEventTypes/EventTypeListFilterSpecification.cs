/*
 * Turns an event type list filter into one predicate over CustomEventType. ToSpecifications starts
 * from an empty specification and uses And to chain on one piece for the search term and one for
 * each category, active or access group fast filter that is present. ToExpression turns the
 * combined result into an expression tree. Pieces are added in a fixed order: search, category,
 * active, access group.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using GalmeRo.EventHandling.Core.Data.Models;

namespace GalmeRo.BusinessLogic.Specifications.CustomEventTypes;

public static class EventTypeListFilterSpecification
{
    public static Expression<Func<CustomEventType, bool>> ToExpression(this EventTypeListFilter filter)
    {
        return filter.ToSpecifications().ToExpression();
    }

    public static FilterSpecification<CustomEventType> ToSpecifications(this EventTypeListFilter filter)
    {
        FilterSpecification<CustomEventType> specification = new EmptyFilterSpecification<CustomEventType>();

        // An empty or null term adds no search piece, so names and descriptions stay unfiltered.
        if (!string.IsNullOrEmpty(filter.SearchTerm))
            specification = specification.And(new EventTypeListSearchTermFilterSpecification(filter.SearchTerm));

        if (filter.FastFilters.TryGetValue(FilterElements.Category, out GalmeRo.EventHandling.Abstractions.Enums.EventCategory eventCategory))
            specification = specification.And(new EventTypeListCategoryFilterSpecification(eventCategory));

        if (filter.FastFilters.TryGetValue(FilterElements.IsActive, out bool isActive))
            specification = specification.And(new EventTypeListIsActiveFilterSpecification(isActive));

        if (filter.FastFilters.TryGetValue(FilterElements.AccessGroup, out long accessGroupId))
            specification = specification.And(new EventTypeListAccessGroupFilterSpecification(accessGroupId));

        return specification;
    }
}
