using Master.Common;
using GalmeRo.Common.Filters.Models.Filters;

namespace GalmeRo.BusinessLogic.Specifications.Works;

/// <summary>
/// Custom filter text for the work definition list of the UI. The rows are read by the shared
/// builder; dates are moved to UTC with the runtime time zone offset.
/// </summary>
public static class WorkDefinitionUiListExpressionTextBuilder
{
    public static string GetCustomFilterString(WorkDefinitionUiListFilter filter)
    {
        return ExpressionTextBuilder.GetCustomFilterString(filter, new DateTimeProvider(), RuntimeContext.TimeZoneOffset);
    }
}
