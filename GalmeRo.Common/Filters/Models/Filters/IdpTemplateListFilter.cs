/*
 * Distinct list filter type with no fields beyond ListFilterBase.
 */
namespace GalmeRo.Common.Filters.Models.Filters;

public sealed class IdpTemplateListFilter : ListFilterBase
{
}
