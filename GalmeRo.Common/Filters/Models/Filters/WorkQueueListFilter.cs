/*
 * List filter that adds an optional work queue id to the base fields.
 */
namespace GalmeRo.Common.Filters.Models.Filters;

public sealed class WorkQueueListFilter : ListFilterBase
{
    public long? WorkQueueId { get; set; }
}
