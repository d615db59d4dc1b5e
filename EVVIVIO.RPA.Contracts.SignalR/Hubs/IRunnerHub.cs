/*
 * Single hub call through which a runner reports its ClientInfo.
 */
using EVVIVIO.RPA.Contracts.SignalR.Model;

namespace EVVIVIO.RPA.Contracts.SignalR.Hubs;

public interface IRunnerHub
{
    Task UpdateRunnerInfoExtAsync(ClientInfo clientInfo);
}
