/*
 * Connects to an RTSP source through RtspClientSharp with bounded retries, then receives on a
 * background task and re-raises frames as events. StartAsync builds connection parameters and
 * retries ConnectAsync with a fixed delay. It then starts ReceiveAsync under a token linked to the
 * caller's. OnFrameReceived raises the first non-empty H.264 SPS/PPS block once, then forwards
 * every frame. StopAsync cancels and awaits the receive loop before disposing the client; Dispose
 * detaches the handler and stops synchronously.
 */
using Microsoft.Extensions.Logging;
using GalmeRo.Common.Configuration;
using RtspClientSharp;
using RtspClientSharp.RawFrames;
using RtspClientSharp.RawFrames.Video;
using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace GalmeRo.Common.AgentProxy
{
    public class NativeRtspStreamReader : IDisposable
    {
        private readonly string _rtspUrl;
        private readonly ILogger _logger;
        private readonly StreamingOptions _options;
        private RtspClient? _client;
        private CancellationTokenSource? _cancellationTokenSource;
        private Task? _receiveTask;
        private bool _disposed = false;
        /// <summary>
        /// Set once the parameter sets are raised and not reset here, so SpsPpsReceived fires at
        /// most once per instance, even if StartAsync runs again.
        /// </summary>
        private bool _spsPpsSent = false;

        private static readonly Regex CredentialsRegex = new(@"(rtsp://)[^:]+:[^@]+@", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        private static string MaskRtspUrl(string url)
        {
            return CredentialsRegex.Replace(url, "$1***:***@");
        }

        public event EventHandler<RawFrame>? FrameReceived;
        public event EventHandler<byte[]>? SpsPpsReceived;

        public NativeRtspStreamReader(string rtspUrl, StreamingOptions? options = null, ILogger? logger = null)
        {
            _rtspUrl = rtspUrl;
            _options = options ?? new StreamingOptions();
            _logger = logger;
        }

        public async Task StartAsync(CancellationToken externalCt = default)
        {
            if (_disposed) throw new ObjectDisposedException(nameof(NativeRtspStreamReader));

            // Receive timeout is half the connect timeout but at least 3 seconds: a value of 10
            // gives 5 seconds, a value of 4 gives max(3, 2) = 3 seconds.
            var connectionParameters = new ConnectionParameters(new Uri(_rtspUrl))
            {
                ConnectTimeout = TimeSpan.FromSeconds(_options.RtspConnectionTimeout),
                ReceiveTimeout = TimeSpan.FromSeconds(Math.Max(3, _options.RtspConnectionTimeout / 2))
            };

            Exception? lastError = null;
            // Runs StreamRestartMaxRetries + 1 times: with 3, one first attempt plus three
            // retries.
            for (int attempt = 0; attempt <= _options.StreamRestartMaxRetries; attempt++)
            {
                if (externalCt.IsCancellationRequested) return;

                // The delay comes only between attempts; cancelling during it ends StartAsync
                // quietly, with no exception and no receive task.
                if (attempt > 0)
                {
                    _logger?.LogWarning("Retrying RTSP connection for {RtspUrl}, attempt {Attempt}/{Max} in {Delay}s",
                        MaskRtspUrl(_rtspUrl), attempt, _options.StreamRestartMaxRetries, _options.StreamRestartDelaySeconds);
                    try
                    {
                        await Task.Delay(TimeSpan.FromSeconds(_options.StreamRestartDelaySeconds), externalCt);
                    }
                    catch (OperationCanceledException)
                    {
                        return;
                    }
                }

                // A new client is made each attempt because a failed one is disposed in the catch
                // below.
                _client = new RtspClient(connectionParameters);
                _client.FrameReceived += OnFrameReceived;

                try
                {
                    await _client.ConnectAsync(externalCt);
                    lastError = null;
                    // Clearing lastError lets the check after the loop pass once a connect
                    // succeeds.
                    break;
                }
                catch (OperationCanceledException)
                {
                    // Cancellation during connect returns without throwing and without starting
                    // the receive task.
                    return;
                }
                catch (Exception ex)
                {
                    // Unhooking and disposing the failed client keeps one live client wired to
                    // OnFrameReceived.
                    _client.FrameReceived -= OnFrameReceived;
                    _client.Dispose();
                    _client = null;
                    lastError = ex;
                    _logger?.LogWarning(ex, "RTSP connection attempt {Attempt} failed for {RtspUrl}",
                        attempt + 1, MaskRtspUrl(_rtspUrl));
                }
            }

            if (lastError != null)
            {
                _logger?.LogError(lastError, "Failed to start RTSP stream reader for {RtspUrl}", MaskRtspUrl(_rtspUrl));
                // Once every attempt has failed, the last error is logged and rethrown to the
                // caller.
                throw lastError;
            }

            // Linked source: StopAsync can cancel the receive loop on its own, and the caller's
            // token still stops it too.
            _cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(externalCt);

            // Receive errors other than cancellation are logged, not rethrown, so awaiting this
            // task in StopAsync does not surface them.
            _receiveTask = Task.Run(async () =>
            {
                try
                {
                    await _client!.ReceiveAsync(_cancellationTokenSource.Token);
                }
                catch (OperationCanceledException) { }
                catch (Exception ex)
                {
                    _logger?.LogError(ex, "Error receiving RTSP stream from {RtspUrl}", MaskRtspUrl(_rtspUrl));
                }
            }, _cancellationTokenSource.Token);
        }

        /// <summary>
        /// Exceptions from event handlers are caught and logged, so they do not reach the client's
        /// receive loop.
        /// </summary>
        private void OnFrameReceived(object? sender, RawFrame frame)
        {
            try
            {
                if (frame is RawH264IFrame iframe && !_spsPpsSent)
                {
                    if (iframe.SpsPpsSegment.Count > 0)
                    {
                        var spsPpsData = new byte[iframe.SpsPpsSegment.Count];
                        // ArraySegment is a view over a larger array, so only Count bytes from
                        // Offset are copied into an array of their own for handlers.
                        Buffer.BlockCopy(iframe.SpsPpsSegment.Array!, iframe.SpsPpsSegment.Offset, spsPpsData, 0, iframe.SpsPpsSegment.Count);
                        SpsPpsReceived?.Invoke(this, spsPpsData);
                        _spsPpsSent = true;
                    }
                }

                // Every frame is forwarded, including the key frame whose SPS/PPS was just raised.
                FrameReceived?.Invoke(this, frame);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Error processing received frame");
            }
        }

        public async Task StopAsync()
        {
            // Skipped if never started or already cancelled, so a second call goes straight to
            // disposal.
            if (_cancellationTokenSource != null && !_cancellationTokenSource.IsCancellationRequested)
            {
                await _cancellationTokenSource.CancelAsync();

                if (_receiveTask != null)
                {
                    try
                    {
                        // Waiting for the loop to end before the client is disposed below.
                        await _receiveTask;
                    }
                    catch (OperationCanceledException) { }
                }
            }

            _client?.Dispose();
            _cancellationTokenSource?.Dispose();
        }

        public void Dispose()
        {
            // Makes repeated Dispose calls no-ops and makes StartAsync throw afterwards.
            if (_disposed) return;
            _disposed = true;

            if (_client != null)
                _client.FrameReceived -= OnFrameReceived;

            // Blocks the calling thread until the async stop completes.
            StopAsync().GetAwaiter().GetResult();
        }
    }
}
