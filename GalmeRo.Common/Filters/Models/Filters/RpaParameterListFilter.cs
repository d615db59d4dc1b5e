/*
 * List filter type with nothing beyond the shared ListFilterBase fields.
 */
namespace GalmeRo.Common.Filters.Models.Filters;

public sealed class RpaParameterListFilter : ListFilterBase
{
}
