/*
 * Single hub call through which a studio reports its ClientInfo.
 */
using EVVIVIO.RPA.Contracts.SignalR.Model;

namespace EVVIVIO.RPA.Contracts.SignalR.Hubs;

public interface IStudioHub
{
    Task UpdateStudioInfoExtAsync(ClientInfo clientInfo);
}
