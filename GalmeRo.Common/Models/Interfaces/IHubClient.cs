namespace GalmeRo.Common.Models.Interfaces;

/// <summary>
/// Marks an entity that connects to the server's hubs as a client.
/// </summary>
public interface IHubClient
{
}
