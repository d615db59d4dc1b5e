/*
 * Unsealed list filter type with only the inherited ListFilterBase fields.
 */
namespace GalmeRo.Common.Filters.Models.Filters;

public class UserGroupsFacadeListFilter : ListFilterBase
{
}
