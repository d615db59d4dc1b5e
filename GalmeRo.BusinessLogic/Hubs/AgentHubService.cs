/*
 * Sends commands and requests to a single agent by looking up its current connection id in
 * IAgentHubConnectionService<long> and addressing that one SignalR client. Commands are one-way
 * messages, while the screen, diagnostics and state requests use client results and wait for the
 * agent's return value.
 */
using EVVIVIO.RPA.Contracts.SignalR.Model;
using GalmeRo.Common.Services.Abstractions;
using Microsoft.AspNetCore.SignalR;

namespace GalmeRo.BusinessLogic.Hubs;

/// <summary>
/// Commands to agents over the agent hub, each sent under the name of its method here. Agent names
/// are agent client ids (Agent.ClientId, the id as text). Commands to an agent without a connection
/// are dropped, except a run, which throws so the caller marks the agent disconnected; requests
/// for an answer return null then.
/// </summary>
public class AgentHubService : IAgentHubService
{
    private readonly IHubContext<AgentHub> _hubContext;
    private readonly IAgentHubConnectionService<long> _connections;

    public AgentHubService(IHubContext<AgentHub> hubContext, IAgentHubConnectionService<long> connections)
    {
        _hubContext = hubContext;
        _connections = connections;
    }

    public async Task DisconnectAsync(string agentName)
    {
        var client = GetClient(agentName);
        if (client is not null)
        {
            // The agent receives the message under the name "DisconnectAsync", with no arguments.
            await client.SendAsync(nameof(DisconnectAsync));
        }
    }

    public async Task<byte[]> RequestScreenAsync(long agentId)
    {
        var client = GetClient(agentId);
        // InvokeAsync waits for the agent's handler to return the bytes; with
        // CancellationToken.None, nothing on this side cancels that wait.
        return client is null
            ? null
            : await client.InvokeAsync<byte[]>(nameof(RequestScreenAsync), CancellationToken.None);
    }

    public async Task<string> RequestDiagnosticDataAsync(long agentId, int processCount, int logCount)
    {
        var client = GetClient(agentId);
        return client is null
            ? null
            : await client.InvokeAsync<string>(nameof(RequestDiagnosticDataAsync), processCount, logCount, CancellationToken.None);
    }

    public async Task RunRobotAsync(string agentName, byte[] fileR, string entryPoint, string sentParameters)
    {
        await GetConnectedClient(agentName)
            .SendAsync(nameof(RunRobotAsync), fileR, entryPoint, sentParameters);
    }

    public async Task RunRobotWithoutProjectBinaryAsync(string agentName, string fileId, string fileHash, string entryPoint,
        string sentParameters)
    {
        // Sends the file id and hash instead of the binary, followed by the entry point and
        // parameters.
        await GetConnectedClient(agentName)
            .SendAsync(nameof(RunRobotWithoutProjectBinaryAsync), fileId, fileHash, entryPoint, sentParameters);
    }

    public async Task StopRobotAsync(string agentName)
    {
        var client = GetClient(agentName);
        if (client is not null)
        {
            await client.SendAsync(nameof(StopRobotAsync));
        }
    }

    public async Task<StateModel> GetStateAsync(long agentId)
    {
        var client = GetClient(agentId);
        return client is null
            ? null
            : await client.InvokeAsync<StateModel>(nameof(GetStateAsync), CancellationToken.None);
    }

    private ISingleClientProxy GetConnectedClient(string agentName) =>
        GetClient(agentName) ?? throw new InvalidOperationException($"Agent {agentName} is not connected");

    /// <summary>
    /// The name must parse as a long agent id: "42" reaches agent 42, and any non-numeric name is
    /// treated as not connected.
    /// </summary>
    private ISingleClientProxy GetClient(string agentName) =>
        long.TryParse(agentName, out var agentId) ? GetClient(agentId) : null;

    private ISingleClientProxy GetClient(long agentId)
    {
        var connectionId = _connections.GetConnection(agentId);
        // A missing entry means no connection; otherwise the proxy addresses only that one
        // connection id.
        return connectionId is null ? null : _hubContext.Clients.Client(connectionId);
    }
}
