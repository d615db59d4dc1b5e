/*
 * Forwards agent events to the data event hub service: waits for reconnection, action changes and
 * connection status changes. A status change that carries a host id also reloads every agent of
 * that host from the master database. It counts the connected ones and pushes the host title with
 * that count to each of them, and only then sends the agent's own status update.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Models.AgentConnection;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Services.Abstractions;

namespace GalmeRo.BusinessLogic.Services;

public class AgentNotificationsService : IAgentNotificationsService
{
    private readonly IMasterDatabaseFactory _masterDatabaseFactory;
    private readonly IDataEventHubService _dataEventHubService;

    public AgentNotificationsService(IMasterDatabaseFactory masterDatabaseFactory, IDataEventHubService dataEventHubService)
    {
        _masterDatabaseFactory = masterDatabaseFactory;
        _dataEventHubService = dataEventHubService;
    }

    public async Task NotifyAgentWaitReconnectingAsync(Agent agent)
    {
        await _dataEventHubService.AgentWaitingReconnectionAsync(agent.Id);
    }

    public async Task NotifyAgentsStatusChangedAsync(ConnectionState connectionState)
    {
        // Without an agent id nothing is sent, not even the host title updates.
        if (!connectionState.AgentId.HasValue)
        {
            return;
        }

        if (connectionState.HostId != null)
        {
            var host = await _masterDatabaseFactory.GetByIdAsync<Host>(connectionState.HostId.Value);
            if (host != null)
            {
                // Only id and state are projected, so counting and sending titles need no full
                // agent entities.
                var hostAgentsStatus = await _masterDatabaseFactory.QueryAsync<Agent, List<HostAgentState>>(
                    async query => await query
                        .Where(agent => agent.HostId == host.Id)
                        .Select(agent => new HostAgentState(agent.Id, agent.State)).ToListAsync());
                // Example: a host with three agents, two of them in a connected state, gives a
                // count of 2. All three agents then receive the host name, that count and the
                // host's AgentsLimit.
                var connectedAgentsCount = hostAgentsStatus
                    .Count(p => AgentStates.ConnectedStates.Contains(p.State));
                foreach (var hostAgentStatus in hostAgentsStatus)
                {
                    await _dataEventHubService.UpdateHostAgentTitle(hostAgentStatus.Id,
                        host?.Name, connectedAgentsCount, host?.AgentsLimit);
                }
            }
        }

        // Sent whether or not the host was found, so an unknown host id only skips the title
        // updates.
        await _dataEventHubService.AgentStatusUpdateAsync(connectionState.AgentId.Value, connectionState.AgentName,
            connectionState.IsConnected, connectionState.ClientVersion);
    }

    public async Task NotifyAgentsActionChangedAsync(Agent agent)
    {
        await _dataEventHubService.AgentActionUpdateAsync(agent.Id, agent.Action.ToString());
    }

    private record HostAgentState(long Id, AgentState State);
}
