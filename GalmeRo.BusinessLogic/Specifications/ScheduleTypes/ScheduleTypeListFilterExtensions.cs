/*
 * Turns a schedule-definition list filter into one predicate over ScheduleTypeViewModel.
 * ToSpecifications starts from EmptyFilterSpecification and adds, with And, one specification for
 * each criterion the filter carries. ToExpression returns that combined expression.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.ViewModels;

namespace GalmeRo.BusinessLogic.Specifications.ScheduleTypes;

public static class ScheduleTypeListFilterExtensions
{
    public static Expression<Func<ScheduleTypeViewModel, bool>> ToExpression(this ScheduleDefinitionListFilter filter)
    {
        var specification = filter.ToSpecifications();

        return specification.ToExpression();
    }

    public static FilterSpecification<ScheduleTypeViewModel> ToSpecifications(this ScheduleDefinitionListFilter filter)
    {
        FilterSpecification<ScheduleTypeViewModel> specification = new EmptyFilterSpecification<ScheduleTypeViewModel>();

        if (!string.IsNullOrEmpty(filter.SearchTerm))
        {
            specification = specification.And(new ScheduleTypeListSearchTermFilterSpecification(filter.SearchTerm));
        }

        // The mode is added only when the fast-filter dictionary holds a ScheduleTypeMode entry
        // that TryGetValue can give back as a ScheduleMode.
        if (filter.FastFilters.TryGetValue(FilterElements.ScheduleTypeMode, out ScheduleMode scheduleTypeMode))
        {
            specification = specification.And(new ScheduleTypeListScheduleTypeModeFilterSpecification(scheduleTypeMode));
        }

        return specification;
    }
}
