/*
 * List filter that adds an optional process history id to the base fields.
 */
namespace GalmeRo.Common.Filters.Models.Filters;

public sealed class ProcessHistoryListFilter : ListFilterBase
{
    public int? ProcessHistoryId { get; set; }
}
