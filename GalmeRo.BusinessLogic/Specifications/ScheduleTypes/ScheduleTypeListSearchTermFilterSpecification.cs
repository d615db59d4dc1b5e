/*
 * Matches schedule types whose name or execution time contains the search term, ignoring case
 * under the current culture.
 */
using System.Linq.Expressions;
using GalmeRo.Common.ViewModels;

namespace GalmeRo.BusinessLogic.Specifications.ScheduleTypes;

public sealed class ScheduleTypeListSearchTermFilterSpecification : FilterSpecification<ScheduleTypeViewModel>
{
    private readonly string _searchTerm;

    public ScheduleTypeListSearchTermFilterSpecification(string searchTerm)
    {
        _searchTerm = searchTerm;
    }

    public override Expression<Func<ScheduleTypeViewModel, bool>> ToExpression()
    {
        // Each side checks for null before calling Contains, so a row with a null name can still
        // match on its execution time. A row with both values null never matches.
        return item =>
            (item.ScheduleType.Name != null && item.ScheduleType.Name.Contains(_searchTerm, StringComparison.CurrentCultureIgnoreCase)) ||
            (item.ExecutionTime != null && item.ExecutionTime.Contains(_searchTerm, StringComparison.CurrentCultureIgnoreCase));
    }
}
