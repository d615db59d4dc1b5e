/*
 * Declares storage of ClientInfo records keyed by a client id of generic type T, with async read
 * and update.
 */
using EVVIVIO.RPA.Contracts.SignalR.Model;

namespace GalmeRo.BusinessLogic.Abstractions.Services.ClientInfoService;

public interface IGenericClientInfoStorageService<T>
{
    ValueTask<ClientInfo>   GetClientInfoAsync(T clientId);
    ValueTask               UpdateClientInfoAsync(T clientId, ClientInfo clientInfo);
}
