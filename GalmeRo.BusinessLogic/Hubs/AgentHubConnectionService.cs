using System.Collections.Concurrent;
using GalmeRo.Common.Services.Abstractions;

namespace GalmeRo.BusinessLogic.Hubs;

/// <summary>
/// Keeps in this process the current hub connection id of each client key: agents by agent id
/// (long), hosts by host client id (string). Holds state, so it is a singleton.
/// </summary>
public class AgentHubConnectionService<T> : IAgentHubConnectionService<T>
{
    private readonly ConcurrentDictionary<T, string> _connections = new();

    public void AddOrUpdate(T key, string connectionId) => _connections[key] = connectionId;

    /// <summary>
    /// Null when the client has no connection.
    /// </summary>
    public string GetConnection(T key) => _connections.TryGetValue(key, out var connectionId) ? connectionId : null;

    public void Remove(T key) => _connections.TryRemove(key, out _);
}
