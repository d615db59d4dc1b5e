/*
 * Broadcasts change events to every client connected to DataEventHub, using each method's nameof
 * as the event name, so renaming a method here changes the event that clients must subscribe to.
 * Each method returns SendAsync's task directly and does not wait for any client to handle the
 * message. Arguments are sent positionally, in parameter order.
 */
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Services.Abstractions;
using Microsoft.AspNetCore.SignalR;

namespace GalmeRo.BusinessLogic.Hubs;

/// <summary>
/// Sends each update to every client of the data event hub, under the name of its method here.
/// </summary>
public class DataEventHubService : IDataEventHubService
{
    /// <summary>
    /// DataEventHub declares no methods, so this context is the only way events reach its clients.
    /// </summary>
    private readonly IHubContext<DataEventHub> _hubContext;

    public DataEventHubService(IHubContext<DataEventHub> hubContext)
    {
        _hubContext = hubContext;
    }

    public Task AgentStatusUpdateAsync(long agentId, string agentName, bool agentIsConnected, string clientVersion) =>
        _hubContext.Clients.All.SendAsync(nameof(AgentStatusUpdateAsync), agentId, agentName, agentIsConnected, clientVersion);

    public Task AgentActionUpdateAsync(long agentId, string agentAction) =>
        _hubContext.Clients.All.SendAsync(nameof(AgentActionUpdateAsync), agentId, agentAction);

    public Task UpdateHostAgentTitle(long agentId, string hostName, int connectedAgentsCount, int? agentsLimit) =>
        _hubContext.Clients.All.SendAsync(nameof(UpdateHostAgentTitle), agentId, hostName, connectedAgentsCount, agentsLimit);

    /// <summary>
    /// The host name comes before the host id here, unlike the agent events, which put the id
    /// first.
    /// </summary>
    public Task HostStatusUpdateAsync(string hostName, long hostId, bool hostIsConnected, string hostVersion) =>
        _hubContext.Clients.All.SendAsync(nameof(HostStatusUpdateAsync), hostName, hostId, hostIsConnected, hostVersion);

    public Task HighlightExecutingBlockAsync(long processId, string blockId) =>
        _hubContext.Clients.All.SendAsync(nameof(HighlightExecutingBlockAsync), processId, blockId);

    public Task FinishWorkflowExecutingAsync(long workflowSchemaId, string status, DateTime? endTime) =>
        _hubContext.Clients.All.SendAsync(nameof(FinishWorkflowExecutingAsync), workflowSchemaId, status, endTime);

    public Task ProcessHistoryUpdateAsync(long processId) =>
        _hubContext.Clients.All.SendAsync(nameof(ProcessHistoryUpdateAsync), processId);

    public Task DataQueuesUpdateAsync(long queueItemId) =>
        _hubContext.Clients.All.SendAsync(nameof(DataQueuesUpdateAsync), queueItemId);

    public Task WorkItemUpdateAsync(long workDefinitionId) =>
        _hubContext.Clients.All.SendAsync(nameof(WorkItemUpdateAsync), workDefinitionId);

    /// <summary>
    /// Sent in this order: work item id, work definition id, status and time.
    /// </summary>
    public Task WorkDefinitionStatusUpdateAsync(long workItemId, long workDefinitionId, WorkStatus workStatus, DateTime statusTime) =>
        _hubContext.Clients.All.SendAsync(nameof(WorkDefinitionStatusUpdateAsync), workItemId, workDefinitionId, workStatus, statusTime);

    /// <summary>
    /// Carries no payload; only the event name tells clients that work queues changed.
    /// </summary>
    public Task WorkQueuesUpdateAsync() =>
        _hubContext.Clients.All.SendAsync(nameof(WorkQueuesUpdateAsync));

    /// <summary>
    /// taskId is followed by the two counts, newCount first and then processingCount.
    /// </summary>
    public Task WorkQueuesStatusUpdateAsync(long taskId, int newCount, int processingCount) =>
        _hubContext.Clients.All.SendAsync(nameof(WorkQueuesStatusUpdateAsync), taskId, newCount, processingCount);

    public Task SchedulerUpdateAsync(long schedulerId) =>
        _hubContext.Clients.All.SendAsync(nameof(SchedulerUpdateAsync), schedulerId);

    public Task AgentWaitingReconnectionAsync(long agentId) =>
        _hubContext.Clients.All.SendAsync(nameof(AgentWaitingReconnectionAsync), agentId);
}
