/*
 * Receives the client info that a connected studio pushes and hands it to
 * IStudioInfoStorageService. Unauthenticated connections are refused.
 */
using EVVIVIO.RPA.Contracts.SignalR.Hubs;
using EVVIVIO.RPA.Contracts.SignalR.Model;
using GalmeRo.BusinessLogic.Abstractions.Models.AgentConnection;
using GalmeRo.BusinessLogic.Abstractions.Services.ClientInfoService;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.SignalR;

namespace GalmeRo.BusinessLogic.Hubs;

/// <summary>
/// The studios' connection point; a studio is known by its identity name.
/// </summary>
[Authorize]
public class StudioHub : Hub, IStudioHub
{
    private readonly IStudioInfoStorageService _studioInfoStorageService;

    public StudioHub(IStudioInfoStorageService studioInfoStorageService)
    {
        _studioInfoStorageService = studioInfoStorageService;
    }

    public async Task UpdateStudioInfoExtAsync(ClientInfo clientInfo)
    {
        // The storage key is built from the caller's connection Context, not from the payload, so
        // each call updates the entry of the studio that made it.
        await _studioInfoStorageService.UpdateClientInfoAsync(new HubClientIdentifier(Context).Name, clientInfo);
    }
}
