/*
 * Turns one agent's RTSP H.264 feed into JPEG frames for viewers. The first Subscribe starts a
 * reader and a decoder. Reader events pass SPS/PPS and then video frames through the decoder, and
 * each JPEG goes either to a Redis broadcaster or to every local subscriber queue. With Redis,
 * only a primary node reads RTSP, secondaries only subscribe, and the reader runs until Dispose;
 * without Redis, the last Unsubscribe stops reading. Start, stop and subscriber changes are
 * serialised on _lock, while frame callbacks run outside it.
 */
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using FFmpeg.AutoGen;
using Microsoft.Extensions.Logging;
using GalmeRo.Common.Configuration;
using RtspClientSharp.RawFrames;
using RtspClientSharp.RawFrames.Video;

namespace GalmeRo.Common.AgentProxy;

public class NativeAgentStreamProxy : IAgentStreamProxy, IDisposable
{
    private readonly string _agentId;
    private readonly string _rtspUrl;
    
    // Regex for masking credentials in RTSP URLs
    private static readonly Regex CredentialsRegex = new(@"(rtsp://)[^:]+:[^@]+@", RegexOptions.Compiled | RegexOptions.IgnoreCase);
    
    private static string MaskRtspUrl(string url) => CredentialsRegex.Replace(url, "$1***:***@");
    private readonly ILogger? _logger;
    private readonly StreamingOptions _options;
    /// <summary>
    /// Supplies a subscriber total that GetAdaptiveQueueSize uses to shrink queues; when it is
    /// null, queues keep the configured maximum.
    /// </summary>
    private readonly Func<int>? _getTotalSubscribersCountFunc;
    private readonly RedisFrameBroadcaster? _redisBroadcaster;
    /// <summary>
    /// Only a primary node opens the RTSP connection and invokes _onPrimaryReleased on Dispose.
    /// </summary>
    private readonly bool _isPrimaryNode;
    private readonly Func<Task>? _onPrimaryReleased;
    private NativeRtspStreamReader? _rtspReader;
    private FFmpegFrameDecoder? _decoder;
    private CancellationTokenSource? _cancellationTokenSource;
    private readonly ConcurrentDictionary<Guid, FrameSubscriber> _subscribers = new();
    private readonly object _lock = new();
    private bool _disposed;
    /// <summary>
    /// Set once SPS/PPS has passed through the decoder; video frames that arrive before that are
    /// dropped, and a stop clears it.
    /// </summary>
    private bool _spsPpsSent;

    /// <summary>
    /// In Redis mode the broadcaster's local count is used, otherwise the dictionary's size.
    /// </summary>
    public int Viewers
    {
        get
        {
            lock (_lock)
            {
                if (_redisBroadcaster != null)
                {
                    return _redisBroadcaster.Viewers;
                }
                
                return _subscribers.Count;
            }
        }
    }

    public NativeAgentStreamProxy(string agentId, string rtspBaseUrl, ILogger? logger = null, StreamingOptions? options = null, Func<int>? getTotalSubscribersCountFunc = null, RedisFrameBroadcaster? redisBroadcaster = null, bool isPrimaryNode = true, Func<Task>? onPrimaryReleased = null)
    {
        _agentId = agentId;
        _rtspUrl = rtspBaseUrl + "/" + agentId;
        _logger = logger;
        _options = options ?? new StreamingOptions();
        _getTotalSubscribersCountFunc = getTotalSubscribersCountFunc;
        _redisBroadcaster = redisBroadcaster;
        _isPrimaryNode = isPrimaryNode;
        _onPrimaryReleased = onPrimaryReleased;
        _logger?.LogInformation("NativeAgentStreamProxy created for agent {AgentId}, Mode: {Mode}", 
            agentId, isPrimaryNode ? "PRIMARY (will connect to RTSP)" : "SECONDARY (Redis only)");
    }

    /// <summary>
    /// Chooses a queue length from the total subscriber count, testing the thresholds in ascending
    /// order. With MaxSubscriberQueueSize 30, a total below low gives 30, below medium 15, below
    /// high 10, and anything higher 1. With a maximum of 6, the floors raise the medium and high
    /// results to 5 and 3.
    /// </summary>
    private int GetAdaptiveQueueSize()
    {
        if (_getTotalSubscribersCountFunc == null)
            return _options.MaxSubscriberQueueSize;

        var totalSubs = _getTotalSubscribersCountFunc();

        if (totalSubs < _options.AdaptiveQueueThresholdLow)
            return _options.MaxSubscriberQueueSize;

        if (totalSubs < _options.AdaptiveQueueThresholdMedium)
            return Math.Max(5, _options.MaxSubscriberQueueSize / 2);

        if (totalSubs < _options.AdaptiveQueueThresholdHigh)
            return Math.Max(3, _options.MaxSubscriberQueueSize / 3);

        return 1; // Minimal = 1
    }

    public FrameSubscriber Subscribe()
    {
        lock (_lock)
        {
            if (_redisBroadcaster != null)
            {
                var redisQueueSize = GetAdaptiveQueueSize();
                var subscriber = _redisBroadcaster.Subscribe(redisQueueSize,
                    _getTotalSubscribersCountFunc != null ? GetAdaptiveQueueSize : null);

                // A primary node starts reading only once, and later subscribers reuse the running
                // reader; secondary nodes never open RTSP.
                if (_rtspReader == null && _isPrimaryNode)
                {
                    _logger?.LogInformation("Starting RTSP reader on PRIMARY node for agent {AgentId}", _agentId);
                    StartNativeStreaming();
                }
                else if (!_isPrimaryNode)
                {
                    _logger?.LogDebug("SECONDARY node - skipping RTSP reader for agent {AgentId}, will receive frames from Redis", 
                        _agentId);
                }

                return subscriber;
            }

            if (_rtspReader == null)
            {
                StartNativeStreaming();
            }

            var localQueueSize = GetAdaptiveQueueSize();
            var subscriber_local = new FrameSubscriber(localQueueSize,
                _getTotalSubscribersCountFunc != null ? GetAdaptiveQueueSize : null);
            // Adding under the same lock as Unsubscribe keeps a stop triggered by the last leaver
            // from interleaving with this add.
            _subscribers.TryAdd(subscriber_local.Id, subscriber_local);

            return subscriber_local;
        }
    }

    public void Unsubscribe(Guid subscriberId)
    {
        lock (_lock)
        {
            if (_redisBroadcaster != null)
            {
                _redisBroadcaster.Unsubscribe(subscriberId);
                
                if (_redisBroadcaster.Viewers == 0)
                {
                    _logger?.LogDebug("Node has 0 local viewers for agent {AgentId}, isPrimary: {IsPrimary}", _agentId, _isPrimaryNode);
                }
                
                return;
            }

            if (_subscribers.TryRemove(subscriberId, out var subscriber))
            {
                subscriber.Dispose();
            }

            // Reaching zero frees the decoder and the RTSP connection; the next Subscribe restarts
            // both, and SPS/PPS must arrive again before frames decode.
            if (_subscribers.Count == 0)
            {
                StopNativeStreaming();
            }
        }
    }

    private void StartNativeStreaming()
    {
        if (_disposed)
            throw new ObjectDisposedException(nameof(NativeAgentStreamProxy));

        // JpegQuality is multiplied by ten before the decoder maps it; for example 8 becomes 80,
        // and 80*30/100 = 24 gives quantizer 7.
        try
        {
            // Initialize FFmpeg decoder with defaults
            _decoder = new FFmpegFrameDecoder(
                codecId: AVCodecID.AV_CODEC_ID_H264,
                jpegQuality: _options.JpegQuality * 10,
                logger: _logger);

            // Initialize RTSP reader
            _rtspReader = new NativeRtspStreamReader(_rtspUrl, _options, _logger);
            // Both handlers are attached before the read task starts, so the first parameter sets
            // are not missed.
            _rtspReader.SpsPpsReceived += OnSpsPpsReceived;
            _rtspReader.FrameReceived += OnNativeFrameReceived;

            _cancellationTokenSource = new CancellationTokenSource();

            // Start reading in background
            _ = Task.Run(async () =>
            {
                try
                {
                    // Runs unawaited, and its failures are only logged; _rtspReader stays set, so
                    // Subscribe starts no second reader until a stop.
                    await _rtspReader.StartAsync(_cancellationTokenSource.Token);
                }
                catch (OperationCanceledException)
                {
                    // Expected when stopping
                }
                catch (Exception ex)
                {
                    _logger?.LogError(ex, "RTSP reader failed for agent {AgentId}", _agentId);
                }
            });
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Failed to start native streaming for agent {AgentId}", _agentId);
            throw;
        }
    }

    /// <summary>
    /// Passing the parameter sets through the decoder gives it the context that later slices need;
    /// any result it returns is discarded.
    /// </summary>
    private void OnSpsPpsReceived(object? sender, byte[] spsPpsData)
    {
        try
        {
            if (_decoder != null)
            {
                // Decode SPS/PPS data - FFmpegFrameDecoder will internally preserve this context
                _decoder.DecodeFrameToJpeg(spsPpsData);
                _spsPpsSent = true;
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Error processing SPS/PPS for agent {AgentId}", _agentId);
        }
    }

    private void OnNativeFrameReceived(object? sender, RawFrame rawFrame)
    {
        try
        {
            if (_decoder == null || !_spsPpsSent)
                return;

            if (rawFrame is not RawVideoFrame videoFrame)
                return;

            // Copies the segment into its own array because the decoder pins a whole byte[].
            var encodedData = videoFrame.FrameSegment.ToArray();

            // Null covers dropped, buffered and failed packets; only non-empty JPEGs are
            // broadcast, and the broadcast is not awaited.
            var jpegData = _decoder.DecodeFrameToJpeg(encodedData);
            if (jpegData != null && jpegData.Length > 0)
            {
                // Broadcast to subscribers
                _ = BroadcastJpegFrameAsync(jpegData);
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Error processing native frame for agent {AgentId}", _agentId);
        }
    }

    /// <summary>
    /// Exceptions are caught here because the caller discards the task; in local mode every
    /// subscriber receives the same array instance.
    /// </summary>
    private async Task BroadcastJpegFrameAsync(byte[] jpegData)
    {
        try
        {
            if (_redisBroadcaster != null)
            {
                await _redisBroadcaster.PublishFrameAsync(jpegData);
            }
            else
            {
                foreach (var subscriber in _subscribers.Values)
                {
                    subscriber.EnqueueFrame(jpegData);
                }
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Error broadcasting JPEG frame");
        }
    }

    private void StopNativeStreaming()
    {
        // Cancels first so the read loop can end, then detaches the handlers before Dispose so the
        // reader stops calling into the decoder that is being freed.
        _cancellationTokenSource?.Cancel();

        if (_rtspReader != null)
        {
            _rtspReader.SpsPpsReceived -= OnSpsPpsReceived;
            _rtspReader.FrameReceived -= OnNativeFrameReceived;
            _rtspReader.Dispose();
            _rtspReader = null;
        }

        _decoder?.Dispose();
        _decoder = null;

        _cancellationTokenSource?.Dispose();
        _cancellationTokenSource = null;

        _spsPpsSent = false;
    }

    /// <summary>
    /// Waits synchronously for the primary-release callback so it finishes before Dispose returns;
    /// its errors are logged, and subscriber cleanup still runs.
    /// </summary>
    public void Dispose()
    {
        if (_disposed)
            return;

        _disposed = true;

        StopNativeStreaming();

        if (_isPrimaryNode && _onPrimaryReleased != null)
        {
            try
            {
                _onPrimaryReleased().GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Error releasing primary status for agent {AgentId}", _agentId);
            }
        }

        foreach (var sub in _subscribers.Values)
        {
            sub.Dispose();
        }

        _subscribers.Clear();
    }
}
