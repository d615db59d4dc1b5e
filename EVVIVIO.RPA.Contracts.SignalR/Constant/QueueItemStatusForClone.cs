/*
 * Statuses a clone can be given; New is 0, while Draft is pinned to 7.
 */
namespace EVVIVIO.RPA.Contracts.SignalR.Constant;

public enum QueueItemStatusForClone
{
    New,
    Draft = 7
}
