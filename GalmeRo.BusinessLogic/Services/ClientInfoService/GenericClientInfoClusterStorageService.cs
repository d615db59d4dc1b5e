/*
 * Stores client info in Redis as JSON strings, one key per client, built from the storage name and
 * the client id. Reads deserialize the stored string, and writes overwrite it, so the latest
 * update wins.
 */
using GalmeRo.BusinessLogic.Abstractions.Services.ClientInfoService;
using EVVIVIO.RPA.Contracts.SignalR.Model;
using StackExchange.Redis;
using System.Text.Json;
using ClientInfo = EVVIVIO.RPA.Contracts.SignalR.Model.ClientInfo;

namespace GalmeRo.BusinessLogic.Services.ClientInfoService;

public class GenericClientInfoClusterStorageService<T>(
    IConnectionMultiplexer connectionMultiplexer,
    string storageName) : IGenericClientInfoStorageService<T>
{
    protected readonly IDatabaseAsync _redis = connectionMultiplexer.GetDatabase();
    protected readonly string _storageName = storageName;

    public async ValueTask<ClientInfo?> GetClientInfoAsync(T clientId)
    {
        // Storage name AgentInfoStorage and id 42 give the key "AgentInfoStorage:42". A missing
        // key casts to null, and null is returned without deserializing.
        var json = (string?)await _redis.StringGetAsync($"{_storageName}:{clientId}");
        return json == null ? null : JsonSerializer.Deserialize<ClientInfo>(json);
    }

    public async ValueTask UpdateClientInfoAsync(T clientId, ClientInfo clientInfo)
    {
        var json = JsonSerializer.Serialize(clientInfo);
        // No expiry is passed, so an entry stays until it is written again.
        await _redis.StringSetAsync($"{_storageName}:{clientId}", json);
    }
}
