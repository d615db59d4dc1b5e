/*
 * Three priority levels for queue items, numbered from Low 0 up to High 2.
 */
namespace GalmeRo.Workflows.Contracts.Models.Enums;
public enum QueueItemPriority
{
    Low = 0,
    Medium = 1,
    High = 2
}
