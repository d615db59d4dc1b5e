/*
 * Result of a clone: the id of the data queue item that was created.
 */
namespace EVVIVIO.RPA.Contracts.SignalR.Model.AgentHub.Response;

public class DataQueueItemCloneHubResponse
{
    public long NewDataQueueItemId { get; init; }
}
