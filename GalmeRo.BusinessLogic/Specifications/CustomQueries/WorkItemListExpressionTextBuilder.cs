using Master.Common;
using GalmeRo.Common.Filters.Models.Filters;

namespace GalmeRo.BusinessLogic.Specifications.CustomQueries;

/// <summary>
/// Custom filter text for the work item list. The rows are read by the shared builder; a period
/// row becomes a date row from the period start, and dates are moved to UTC with the runtime time
/// zone offset.
/// </summary>
public static class WorkItemListExpressionTextBuilder
{
    public static string GetCustomFilterString(WorkItemFilter filter, IDateTimeProvider dateTimeProvider)
    {
        return ExpressionTextBuilder.GetCustomFilterString(filter, dateTimeProvider, RuntimeContext.TimeZoneOffset);
    }
}
