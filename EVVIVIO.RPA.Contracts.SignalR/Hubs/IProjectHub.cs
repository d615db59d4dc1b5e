/*
 * Streams a project version file as byte-array chunks, which the cancellation token can stop.
 */
namespace EVVIVIO.RPA.Contracts.SignalR.Hubs;

public interface IProjectHub
{
    IAsyncEnumerable<byte[]> GetFileAsync(string projectVersionFileId, CancellationToken cancellationToken);
}
