using Master.Common;
using GalmeRo.Common.Filters.Models.Filters;

namespace GalmeRo.BusinessLogic.Specifications.Works;

/// <summary>
/// Custom filter text for the work definition list. The rows are read by the shared builder;
/// dates are moved to UTC with the runtime time zone offset.
/// </summary>
public static class WorkDefinitionListExpressionTextBuilder
{
    public static string GetCustomFilterString(WorkDefinitionListFilter filter)
    {
        return ExpressionTextBuilder.GetCustomFilterString(filter, new DateTimeProvider(), RuntimeContext.TimeZoneOffset);
    }
}
