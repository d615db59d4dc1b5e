/*
 * Task queue item states; Undefined is last (7), not zero.
 */
namespace GalmeRo.Common.Models.Enums;

public enum TaskQueueItemStatus
{
    New,
    Processing,
    Succeed,
    Failed,
    TimedOut,
    Canceled,
    Stopped,
    Undefined
}
