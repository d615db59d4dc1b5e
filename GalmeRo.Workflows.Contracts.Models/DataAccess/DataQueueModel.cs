/*
 * Mutable record of one queue's settings: timing limits, retry options, uniqueness options, an
 * optional SLA total and an optional access group.
 */
namespace GalmeRo.Workflows.Contracts.Models.DataAccess;

public sealed record DataQueueModel
{
    public enum QueueItemErrorTypes
    {
        Technical = 0,
        Business = 1
    }

    public long Id { get; set; }

    public string? Name { get; set; }

    public string? Description { get; set; }

    public int MaxProcessingTime { get; set; }

    public int MaxExecutionTime { get; set; }

    public bool UseRetries { get; set; }

    public int MaxRetries { get; set; }

    public int RetryDelay { get; set; }

    public bool PutRetriedElementsAtTheEnd { get; set; }

    public bool UseUniqueStrategy { get; set; }

    public string? UniqueStatuses { get; set; }

    /// <summary>
    /// Nullable, so a queue can leave the failed-item error type unset instead of falling back to
    /// Technical, the enum's zero member.
    /// </summary>
    public QueueItemErrorTypes? FailedQueueItemErrorType { get; set; }

    public int? SlaTotal { get; set; }

    public long? AccessGroupId { get; set; }
}
