/*
 * Queue item states, New through Draft (0 to 7).
 */
namespace GalmeRo.Common.Models.Enums;

public enum QueueItemStatus
{
    New,
    Processing,
    Processed,
    Failed,
    Canceled,
    TimedOut,
    Retried,
    Draft
}

/// <summary>
/// Values 1 and 2 match QueueItemStatus's Processing and Processed.
/// </summary>
public enum QueueItemStatusProcessing
{
    Processing = 1,
    Processed = 2,
}
