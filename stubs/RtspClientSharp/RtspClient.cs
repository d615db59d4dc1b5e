// Stand-in for the RtspClientSharp package (RTSP camera-stream client), which no registry here serves.
// Only the members GalmeRo.Common AgentProxy calls. It opens no connection and delivers no frames: ConnectAsync
// completes, ReceiveAsync waits until its token is cancelled, FrameReceived never fires.

using RtspClientSharp.RawFrames;

namespace RtspClientSharp;

public sealed class ConnectionParameters
{
    public ConnectionParameters(Uri connectionUri)
    {
    }

    public TimeSpan ConnectTimeout { get; set; }

    public TimeSpan ReceiveTimeout { get; set; }
}

public sealed class RtspClient : IDisposable
{
    public RtspClient(ConnectionParameters connectionParameters)
    {
    }

    /// <summary>
    /// No frame is ever delivered.
    /// </summary>
    public event EventHandler<RawFrame>? FrameReceived
    {
        add { }
        remove { }
    }

    public Task ConnectAsync(CancellationToken token)
    {
        token.ThrowIfCancellationRequested();
        return Task.CompletedTask;
    }

    public Task ReceiveAsync(CancellationToken token) => Task.Delay(Timeout.Infinite, token);

    public void Dispose()
    {
    }
}
