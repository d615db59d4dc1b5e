/*
 * Single hub call through which a host reports its ClientInfo.
 */
using EVVIVIO.RPA.Contracts.SignalR.Model;

namespace EVVIVIO.RPA.Contracts.SignalR.Hubs;

public interface IHostHub
{
    Task UpdateHostInfoExtAsync(ClientInfo clientInfo);
}
