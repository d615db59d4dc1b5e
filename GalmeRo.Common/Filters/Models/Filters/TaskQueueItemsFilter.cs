/*
 * List filter that adds a task queue id to the shared base fields.
 */
namespace GalmeRo.Common.Filters.Models.Filters;

public sealed class TaskQueueItemsFilter : ListFilterBase
{
    public int TaskQueueId { get; set; }
}
