/*
 * Distinct list filter type adding nothing to the ListFilterBase fields.
 */
namespace GalmeRo.Common.Filters.Models.Filters;

public sealed class UserGroupsListFilter : ListFilterBase
{
}
