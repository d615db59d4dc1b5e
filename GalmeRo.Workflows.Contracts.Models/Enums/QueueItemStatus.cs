/*
 * Statuses a queue item can hold, each given an explicit number from 0 to 7.
 */
namespace GalmeRo.Workflows.Contracts.Models.Enums;
public enum QueueItemStatus
{
    New = 0,
    Processing = 1,
    Processed = 2,
    Failed=3,
    Canceled = 4,
    TimedOut=5,
    Retried=6,
    Draft = 7
}
