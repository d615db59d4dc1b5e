/*
 * List filter type that adds nothing to the ListFilterBase fields.
 */
namespace GalmeRo.Common.Filters.Models.Filters;

public sealed class WorkDefinitionUiListFilter : ListFilterBase
{
}
