/*
 * Calls an agent makes on its hub: read its current state, move a queue item from Draft to New
 * with an input dictionary, report its machine details, and clone a data queue item, getting back
 * the new item's id.
 */
using EVVIVIO.RPA.Contracts.SignalR.Model;
using EVVIVIO.RPA.Contracts.SignalR.Model.AgentHub.Request;
using EVVIVIO.RPA.Contracts.SignalR.Model.AgentHub.Response;

namespace EVVIVIO.RPA.Contracts.SignalR.Hubs;

public interface IAgentHub
{
    Task<StateModel> GetStateAsync();

    Task ChangeElementStatusFromDraftToNew(int queueItemId, Dictionary<String, Object> inputData);

    Task UpdateAgentInfoExtAsync(ClientInfo agentClientInfo);

    Task<DataQueueItemCloneHubResponse> CloneDataQueueItem(DataQueueItemCloneHubRequest request);
}
