/*
 * Distinct list filter type with only the shared ListFilterBase fields.
 */
namespace GalmeRo.Common.Filters.Models.Filters.Workflows;

public sealed class WorkflowListFilter : ListFilterBase
{
}
