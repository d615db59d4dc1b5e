/*
 * Distinct list filter type with only the shared ListFilterBase fields.
 */
namespace GalmeRo.Common.Filters.Models.Filters;

public sealed class MailAccountListFilter : ListFilterBase
{
}
