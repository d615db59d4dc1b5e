/*
 * Selects work items by queue id and definition id, narrowed to the listed statuses.
 */
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Models.WorkItem;

public class WorkQueueItemsFilter
{
    public long WorkQueueId { get; set; }
    public long WorkDefinitionId { get; set; }
    public WorkStatus[] Statuses { get; set; }
}
