/*
 * Unsealed list filter type with only the inherited base fields.
 */
namespace GalmeRo.Common.Filters.Models.Filters;

public class NugetDependencyVersionListFilter : ListFilterBase
{
}
