using GalmeRo.Common.Services.Abstractions;
using Microsoft.AspNetCore.SignalR;

namespace GalmeRo.BusinessLogic.Hubs;

/// <summary>
/// Commands to hosts over the host hub, each sent under the name of its method here. Host names
/// are host client ids (Host.ClientId); a command to a host without a connection is dropped.
/// </summary>
public class HostHubService : IHostHubService
{
    private readonly IHubContext<HostHub> _hubContext;
    private readonly IAgentHubConnectionService<string> _connections;

    public HostHubService(IHubContext<HostHub> hubContext, IAgentHubConnectionService<string> connections)
    {
        _hubContext = hubContext;
        _connections = connections;
    }

    public async Task StartAgentAsync(string hostName, Guid agentKey)
    {
        await SendAsync(hostName, nameof(StartAgentAsync), agentKey);
    }

    public async Task StopAgentAsync(string hostName, Guid agentKey)
    {
        await SendAsync(hostName, nameof(StopAgentAsync), agentKey);
    }

    private async Task SendAsync(string hostName, string method, Guid agentKey)
    {
        var connectionId = _connections.GetConnection(hostName);
        if (connectionId is not null)
        {
            await _hubContext.Clients.Client(connectionId).SendAsync(method, agentKey);
        }
    }
}
