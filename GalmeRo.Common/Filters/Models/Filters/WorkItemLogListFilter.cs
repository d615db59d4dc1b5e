/*
 * List filter that adds an optional work item id to the base fields.
 */
namespace GalmeRo.Common.Filters.Models.Filters;

public sealed class WorkItemLogListFilter : ListFilterBase
{
    public long? WorkItemId { get; set; }
}
