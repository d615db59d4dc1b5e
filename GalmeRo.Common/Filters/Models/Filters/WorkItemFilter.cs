/*
 * Work item list filter narrowed by optional work definition, work queue and work item ids.
 */
namespace GalmeRo.Common.Filters.Models.Filters;

public sealed class WorkItemFilter : ListFilterBase
{
    public long? WorkDefinitionId { get; set; }

    public long? WorkQueueId { get; set; }

    public long? WorkItemId { get; set; }
}
