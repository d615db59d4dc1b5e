/*
 * Keeps client info in a thread-safe in-memory dictionary keyed by client id. The data is local to
 * this instance and is not shared across processes.
 */
using GalmeRo.BusinessLogic.Abstractions.Services.ClientInfoService;
using EVVIVIO.RPA.Contracts.SignalR.Model;
using System.Collections.Concurrent;

namespace GalmeRo.BusinessLogic.Services.ClientInfoService;

public class GenericClientInfoStorageService<T> : IGenericClientInfoStorageService<T>
{
    private readonly ConcurrentDictionary<T, ClientInfo> _clientInfoDictionary = new();

    public ValueTask<ClientInfo?> GetClientInfoAsync(T clientId)
    {
        // An unknown id leaves clientInfo null, and that null is returned.
        _clientInfoDictionary.TryGetValue(clientId, out var clientInfo);
        return new ValueTask<ClientInfo?>(clientInfo);
    }

    public ValueTask UpdateClientInfoAsync(T clientId, ClientInfo clientInfo)
    {
        // A new id is added. An existing id has its entry replaced, so the last update wins.
        if (!_clientInfoDictionary.TryAdd(clientId, clientInfo)) _clientInfoDictionary[clientId] = clientInfo;
        return default;
    }
}
