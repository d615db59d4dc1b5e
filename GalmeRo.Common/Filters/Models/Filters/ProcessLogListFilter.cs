/*
 * List filter narrowed by an optional process history id, plus base fields.
 */
namespace GalmeRo.Common.Filters.Models.Filters;

public sealed class ProcessLogListFilter : ListFilterBase
{
    public int? ProcessHistoryId { get; set; }
}
