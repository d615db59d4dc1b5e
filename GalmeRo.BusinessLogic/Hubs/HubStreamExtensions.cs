using System.Runtime.CompilerServices;

namespace GalmeRo.BusinessLogic.Hubs;

/// <summary>
/// Turns file streams into the byte-chunk sequences the hub contracts stream, and back.
/// </summary>
internal static class HubStreamExtensions
{
    private const int ChunkSize = 32 * 1024;

    public static async IAsyncEnumerable<byte[]> ReadChunksAsync(this Stream stream,
        [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        var buffer = new byte[ChunkSize];
        int read;
        while ((read = await stream.ReadAsync(buffer, cancellationToken)) > 0)
        {
            yield return buffer[..read];
        }
    }

    /// <summary>
    /// The returned stream is positioned at its start.
    /// </summary>
    public static async Task<MemoryStream> ToMemoryStreamAsync(this IAsyncEnumerable<byte[]> chunks)
    {
        var stream = new MemoryStream();
        await foreach (var chunk in chunks)
        {
            await stream.WriteAsync(chunk);
        }

        stream.Position = 0;
        return stream;
    }
}
