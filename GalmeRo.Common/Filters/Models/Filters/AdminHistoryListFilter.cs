/*
 * List filter that adds a user id to the shared base filter fields.
 */
namespace GalmeRo.Common.Filters.Models.Filters;

public sealed class AdminHistoryListFilter : ListFilterBase
{
    public string UserId { get; set; }
}
