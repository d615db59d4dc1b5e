using EVVIVIO.RPA.Contracts.SignalR.Hubs;
using EVVIVIO.RPA.Contracts.SignalR.Model;
using GalmeRo.BusinessLogic.Abstractions.Models.AgentConnection;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Abstractions.Services.ClientInfoService;
using GalmeRo.Common.Services.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.SignalR;

namespace GalmeRo.BusinessLogic.Hubs;

/// <summary>
/// The hosts' connection point. A host signs in with the token IIdentityService issues for it: its
/// identity name is the host id (Host.ClientId), and the "X-Client" header gives its version.
/// </summary>
[Authorize]
public class HostHub : Hub, IHostHub
{
    private readonly IHostsService _hostsService;
    private readonly IHostInfoStorageService _hostInfoStorageService;
    private readonly IAgentHubConnectionService<string> _connections;

    public HostHub(IHostsService hostsService, IHostInfoStorageService hostInfoStorageService,
        IAgentHubConnectionService<string> connections)
    {
        _hostsService = hostsService;
        _hostInfoStorageService = hostInfoStorageService;
        _connections = connections;
    }

    /// <summary>
    /// An unknown host gets no connection record; a record left by an earlier connection is
    /// replaced.
    /// </summary>
    public override async Task OnConnectedAsync()
    {
        var identifier = new HubClientIdentifier(Context);
        var host = identifier.Id.HasValue ? await _hostsService.GetHostById(identifier.Id.Value) : null;
        if (host is null)
        {
            return;
        }

        if (await _hostsService.GetConnectedHost(host) is not null)
        {
            await _hostsService.RemoveConnectedHost(host.Id);
        }

        var connectedHost = await _hostsService.AddConnectedHost(identifier);
        _connections.AddOrUpdate(host.ClientId, Context.ConnectionId);
        await _hostsService.NotifyHostStatusChangedAsync(host, connectedHost);
    }

    /// <summary>
    /// Only the host's current connection removes its connection record.
    /// </summary>
    public override async Task OnDisconnectedAsync(Exception exception)
    {
        var identifier = new HubClientIdentifier(Context);
        if (!identifier.Id.HasValue || _connections.GetConnection(identifier.Name) != Context.ConnectionId)
        {
            return;
        }

        _connections.Remove(identifier.Name);

        var host = await _hostsService.GetHostById(identifier.Id.Value);
        if (await _hostsService.GetConnectedHost(host) is not null)
        {
            await _hostsService.RemoveConnectedHost(host.Id);
        }

        await _hostsService.NotifyHostStatusChangedAsync(host);
    }

    /// <summary>
    /// Each report also counts as the host's ping, which keeps it connected (IHostsService reads a
    /// host as connected for 30 seconds after its last ping).
    /// </summary>
    public async Task UpdateHostInfoExtAsync(ClientInfo clientInfo)
    {
        var hostId = new HubClientIdentifier(Context).Id!.Value;
        await _hostInfoStorageService.UpdateClientInfoAsync(hostId, clientInfo);

        var connectedHost = await _hostsService.GetConnectedHost(await _hostsService.GetHostById(hostId));
        if (connectedHost is not null)
        {
            await _hostsService.UpdateConnectedHostPingAsync(connectedHost);
        }
    }
}
