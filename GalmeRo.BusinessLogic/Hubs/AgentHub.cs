/*
 * Handles the agent side of the SignalR connection. On connect it records the agent's connection
 * id, version and IP, broadcasts its status and, on a reconnection, resends its work; on
 * disconnect it either holds a busy agent for reconnection or resets it. Between those events,
 * agents call in to read their state, report client info and create or change queue items. The
 * calling agent's id is always read from the connection context through HubClientIdentifier and is
 * never passed as an argument.
 */
using EVVIVIO.RPA.Contracts.SignalR.Constant;
using EVVIVIO.RPA.Contracts.SignalR.Hubs;
using EVVIVIO.RPA.Contracts.SignalR.Model;
using EVVIVIO.RPA.Contracts.SignalR.Model.AgentHub.Request;
using EVVIVIO.RPA.Contracts.SignalR.Model.AgentHub.Response;
using GalmeRo.BusinessLogic.Abstractions.Models.AgentConnection;
using GalmeRo.BusinessLogic.Abstractions.Models.DataQueueItems;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Abstractions.Services.ClientInfoService;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Services.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.SignalR;

namespace GalmeRo.BusinessLogic.Hubs;

/// <summary>
/// The agents' connection point. An agent signs in with the token IIdentityService issues for it:
/// its identity name is the agent id, and the "X-Client" header ("agent/1.2.3") gives its version.
/// </summary>
[Authorize]
public class AgentHub : Hub, IAgentHub
{
    private readonly IAgentConnectionsService _agentConnectionsService;
    private readonly IAgentNotificationsService _agentNotificationsService;
    private readonly IAgentsService _agentsService;
    private readonly IAgentInfoStorageService _agentInfoStorageService;
    /// <summary>
    /// Maps each agent id to its current connection id; AgentHubService reads this mapping to
    /// address commands, so it must hold the latest connection.
    /// </summary>
    private readonly IAgentHubConnectionService<long> _connections;
    private readonly IDataQueuesService _dataQueuesService;
    private readonly IDataQueueItemsService _dataQueueItemsService;
    private readonly IWorkService _workService;

    public AgentHub(IAgentConnectionsService agentConnectionsService, IAgentNotificationsService agentNotificationsService,
        IAgentsService agentsService, IAgentInfoStorageService agentInfoStorageService,
        IAgentHubConnectionService<long> connections, IDataQueuesService dataQueuesService,
        IDataQueueItemsService dataQueueItemsService, IWorkService workService)
    {
        _agentConnectionsService = agentConnectionsService;
        _agentNotificationsService = agentNotificationsService;
        _agentsService = agentsService;
        _agentInfoStorageService = agentInfoStorageService;
        _connections = connections;
        _dataQueuesService = dataQueuesService;
        _dataQueueItemsService = dataQueueItemsService;
        _workService = workService;
    }

    /// <summary>
    /// An unknown agent gets no session and no connection entry. A reconnecting or busy agent gets
    /// its current work item sent again.
    /// </summary>
    public override async Task OnConnectedAsync()
    {
        var identifier = new HubClientIdentifier(Context);
        // ConnectAsync determines whether the caller is a known agent and whether this counts as a
        // reconnection; the rest of the method depends on both answers.
        var connectionState = await _agentConnectionsService.ConnectAsync(identifier);
        if (!connectionState.AgentId.HasValue)
        {
            return;
        }

        // The connection is recorded before the notifications and the resend below, so commands
        // sent from here on reach this connection; a newer connection of the same agent overwrites
        // the older one.
        _connections.AddOrUpdate(connectionState.AgentId.Value, Context.ConnectionId);

        var agent = await _agentsService.GetAgentByIdAsync(connectionState.AgentId.Value);
        await _agentConnectionsService.SetClientVersionAsync(agent, connectionState.ClientVersion);
        await _agentConnectionsService.SetClientInfoAsync(agent, $"IP: {identifier.IPAddress}");
        await _agentNotificationsService.NotifyAgentsStatusChangedAsync(connectionState);

        if (connectionState.IsReconnection)
        {
            await _workService.ResendWorkToAgentAsync(agent.Id);
        }
    }

    /// <summary>
    /// Only the agent's current connection ends its session: a busy agent is left waiting for its
    /// reconnection, any other agent is reset.
    /// </summary>
    public override async Task OnDisconnectedAsync(Exception exception)
    {
        var agentId = new HubClientIdentifier(Context).Id;
        // A connection that is no longer the one stored for the agent, such as an old one closing
        // after the agent has already reconnected, returns here so it cannot remove or reset the
        // newer session.
        if (!agentId.HasValue || _connections.GetConnection(agentId.Value) != Context.ConnectionId)
        {
            return;
        }

        _connections.Remove(agentId.Value);

        var agent = await _agentsService.GetAgentByIdAsync(agentId.Value);
        // An agent that is no longer stored ends here, after its map entry has been removed.
        if (agent is null)
        {
            return;
        }

        if (agent.IsBusy)
        {
            // A busy agent keeps its work and is only marked Reconnecting; if ConnectAsync later
            // reports a reconnection, OnConnectedAsync resends the work.
            await _agentConnectionsService.SetAgentActionAsync(agent, AgentAction.Reconnecting);
            await _agentNotificationsService.NotifyAgentWaitReconnectingAsync(agent);
            return;
        }

        await _agentConnectionsService.ResetAgentAsync(agent);
        // The disconnected status is built here from the stored agent, with IsConnected set to
        // false.
        await _agentNotificationsService.NotifyAgentsStatusChangedAsync(new ConnectionState
        {
            AgentId = agent.Id,
            AgentName = agent.Name,
            HostId = agent.HostId,
            IsConnected = false
        });
    }

    /// <summary>
    /// The calling agent's state as stored: Working with its current work item, Idle when
    /// connected, None otherwise.
    /// </summary>
    public async Task<StateModel> GetStateAsync()
    {
        var agent = await _agentsService.GetAgentByIdAsync(GetAgentId());
        // A missing agent gives a null State and falls to None; CurrentWorkItemId is narrowed to
        // int? to fit the contract's model.
        return agent?.State switch
        {
            AgentState.Working => new StateModel(LifeState.Working, (int?)agent.CurrentWorkItemId),
            AgentState.Connected => new StateModel(LifeState.Idle, null),
            _ => new StateModel(LifeState.None, null)
        };
    }

    public async Task ChangeElementStatusFromDraftToNew(int queueItemId, Dictionary<string, object> inputData)
    {
        await _dataQueuesService.ChangeElementStatusFromDraftToNewAsync(queueItemId, inputData);
    }

    public async Task UpdateAgentInfoExtAsync(ClientInfo agentClientInfo)
    {
        // The info is stored under the caller's own agent id, not under an id supplied by the
        // client.
        await _agentInfoStorageService.UpdateClientInfoAsync(GetAgentId(), agentClientInfo);
    }

    /// <summary>
    /// QueueItemStatusForClone.New and Draft carry the numbers of QueueItemStatus.New and Draft.
    /// </summary>
    public async Task<DataQueueItemCloneHubResponse> CloneDataQueueItem(DataQueueItemCloneHubRequest request)
    {
        // The hub request is copied field by field onto the clone model, the status is converted
        // through its number, and the new id from the service goes back to the agent.
        var newDataQueueItemId = await _dataQueueItemsService.CloneQueueItemAsync(new DataQueueItemModelCloneV2
        {
            OriginalDataQueueItemId = request.ClonedDataQueueItemId,
            Data = request.Data,
            InputData = request.InputData,
            Status = (QueueItemStatus)(int)request.Status,
            Priority = request.Priority,
            PostponeDate = request.PostponeDate,
            DeadlineDate = request.DeadlineDate,
            Comment = request.Comment,
            Reference = request.Reference,
            SlaTotal = request.SlaTotal
        });

        return new DataQueueItemCloneHubResponse { NewDataQueueItemId = newDataQueueItemId };
    }

    /// <summary>
    /// Throws InvalidOperationException from Nullable.Value when the identity name yields no id.
    /// </summary>
    private long GetAgentId() => new HubClientIdentifier(Context).Id!.Value;
}
