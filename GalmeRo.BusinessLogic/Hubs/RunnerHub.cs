/*
 * Receives the client info that a connected runner pushes and hands it to
 * IRunnerInfoStorageService. Unauthenticated connections are refused.
 */
using EVVIVIO.RPA.Contracts.SignalR.Hubs;
using EVVIVIO.RPA.Contracts.SignalR.Model;
using GalmeRo.BusinessLogic.Abstractions.Models.AgentConnection;
using GalmeRo.BusinessLogic.Abstractions.Services.ClientInfoService;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.SignalR;

namespace GalmeRo.BusinessLogic.Hubs;

/// <summary>
/// The runners' connection point; a runner is known by its identity name.
/// </summary>
[Authorize]
public class RunnerHub : Hub, IRunnerHub
{
    private readonly IRunnerInfoStorageService _runnerInfoStorageService;

    public RunnerHub(IRunnerInfoStorageService runnerInfoStorageService)
    {
        _runnerInfoStorageService = runnerInfoStorageService;
    }

    public async Task UpdateRunnerInfoExtAsync(ClientInfo clientInfo)
    {
        // The storage key is built from the caller's connection Context, not from the payload, so
        // each call updates the entry of the runner that made it.
        await _runnerInfoStorageService.UpdateClientInfoAsync(new HubClientIdentifier(Context).Name, clientInfo);
    }
}
