/*
 * List filter with a flag for showing defaults, plus the base fields.
 */
namespace GalmeRo.Common.Filters.Models.Filters;

public sealed class WorkDefinitionListFilter : ListFilterBase
{
    public bool ShowDefault { get; set; }
}
