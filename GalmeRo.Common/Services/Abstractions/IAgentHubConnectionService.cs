/*
 * Maps a key of type T to a hub connection id.
 */
namespace GalmeRo.Common.Services.Abstractions;

public interface IAgentHubConnectionService<T>
{
    void AddOrUpdate(T key, string connectionId);
    string GetConnection(T key);
    void Remove(T key);
}
