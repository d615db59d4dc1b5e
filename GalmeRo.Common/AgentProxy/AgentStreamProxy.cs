using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using GalmeRo.Common.Configuration;

namespace GalmeRo.Common.AgentProxy;

/// <summary>
/// Прокси для одного агента - читает RTSP через FFmpeg и рассылает кадры подписчикам.
/// Поддерживает два режима:
/// - Локальный: напрямую через FFmpeg
/// - Redis: через Redis Pub/Sub (для нескольких мастер нод)
/// </summary>
public class AgentStreamProxy : IAgentStreamProxy
{
    /// <summary>
    /// Keyed by subscriber Id; only used when there is no Redis broadcaster, since in Redis mode
    /// the broadcaster owns the local subscribers.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, FrameSubscriber> _subscribers = new();
    /// <summary>
    /// Guards the FFmpeg process, token source and the subscriber checks, so that starting,
    /// restarting and stopping the transcoder never interleave.
    /// </summary>
    private readonly object _lock = new();
    private readonly string _agentId;
    private readonly string _rtspUrl;
    private Process? _ffmpegProcess;
    private readonly ILogger? _logger;
    private Task? _readTask;
    private CancellationTokenSource? _cancellationTokenSource;
    private readonly StreamingOptions _options;
    
    // Adaptive queue size parameters
    private readonly Func<int>? _getTotalSubscribersCountFunc;
    
    // Default fallback values
    private const int DefaultMaxSubscriberQueueSize = 10;
    private const int DefaultJpegQuality = 5;
    private const int DefaultFrameRate = 10;
    private const string DefaultRtspTransport = "tcp";
    
    // Redis support for multi-master replication
    private readonly RedisFrameBroadcaster? _redisBroadcaster;
    private readonly bool _isPrimaryNode;
    private readonly Func<Task>? _onPrimaryReleased;

    /// <summary>
    /// Маскирует пароль в RTSP URL для безопасного логирования
    /// </summary>
    /// <param name="url">RTSP URL с потенциальными credentials</param>
    /// <returns>URL с замаскированным паролем</returns>
    private static string MaskRtspUrl(string url)
    {
        return CredentialsRegex.Replace(url, "$1***:***@");
    }

    public AgentStreamProxy(string agentId, string rtspBaseUrl, ILogger? logger = null, StreamingOptions? options = null, Func<int>? getTotalSubscribersCountFunc = null, RedisFrameBroadcaster? redisBroadcaster = null, bool isPrimaryNode = true, Func<Task>? onPrimaryReleased = null)
    {
        _agentId = agentId;
        _rtspUrl = rtspBaseUrl + "/" + agentId;
        _logger = logger;
        // A null options argument falls back to the StreamingOptions defaults.
        _options = options ?? new StreamingOptions();
        _getTotalSubscribersCountFunc = getTotalSubscribersCountFunc;
        _redisBroadcaster = redisBroadcaster;
        _isPrimaryNode = isPrimaryNode;
        _onPrimaryReleased = onPrimaryReleased;

        _logger?.LogInformation("AgentStreamProxy (FFmpeg process) created for agent {AgentId}, Mode: {Mode}", agentId, isPrimaryNode ? "PRIMARY (will start FFmpeg)" : "SECONDARY (Redis only)");
    }

    /// <summary>
    /// Вычисляет adaptive queue size based on total subscribers count.
    /// </summary>
    private int GetAdaptiveQueueSize()
    {
        if (_getTotalSubscribersCountFunc == null)
        {
            return _options.MaxSubscriberQueueSize;
        }
        
        // Thresholds are checked in ascending order, so they are expected to satisfy Low <= Medium
        // <= High.
        var totalSubscribers = _getTotalSubscribersCountFunc();
        
        // Low load: full buffering
        if (totalSubscribers < _options.AdaptiveQueueThresholdLow)
            return _options.MaxSubscriberQueueSize;
        
        // Medium load: reduce by 50%
        if (totalSubscribers < _options.AdaptiveQueueThresholdMedium)
            return Math.Max(5, _options.MaxSubscriberQueueSize / 2);
        
        // High load: minimal buffering
        if (totalSubscribers < _options.AdaptiveQueueThresholdHigh)
            return Math.Max(3, _options.MaxSubscriberQueueSize / 3);
        
        // Very high load: realtime mode
        return 1;
    }

    /// <summary>
    /// Информация о количестве подключенных зрителей.
    /// В режиме Redis: количество локальных подписчиков на этой ноде
    /// В локальном режиме: общее количество подписчиков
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
                else
                {
                    return _subscribers.Count;
                }
            }
        }
    }

    /// <summary>
    /// Подписывается на получение кадров. Поддерживает оба режима: локальный FFmpeg и Redis broadcast.
    /// </summary>
    public FrameSubscriber Subscribe()
    {
        lock (_lock)
        {
            // Проверяем, использует ли мастер ноды один Redis (тогда используем Redis broadcast)
            if (_redisBroadcaster != null)
            {
                var queueSize = GetAdaptiveQueueSize();
                // The adaptive function is passed on only when a total-count source exists, so
                // subscribers re-evaluate their limit on every frame.
                var subscriber = _redisBroadcaster.Subscribe(queueSize, _getTotalSubscribersCountFunc != null ? GetAdaptiveQueueSize : null);
                _logger?.LogDebug("Viewer {SubscriberId} subscribed to Redis broadcast for agent {AgentId}", subscriber.Id, _agentId);
                
                // PRIMARY node: starts FFmpeg to read RTSP stream
                // SECONDARY nodes: receive frames ONLY through Redis Pub/Sub, never run FFmpeg
                
                // Запускаем FFmpeg только на PRIMARY ноде
                if ((_ffmpegProcess == null || _ffmpegProcess.HasExited) && _isPrimaryNode)
                {
                    _logger?.LogInformation("Starting FFmpeg process on PRIMARY node for agent {AgentId}", _agentId);
                    StartFFmpeg();
                }
                else if (!_isPrimaryNode)
                {
                    // SECONDARY node - skip FFmpeg completely
                    // Frames will arrive ONLY through Redis Pub/Sub subscription
                    _logger?.LogDebug("SECONDARY node - skipping FFmpeg for agent {AgentId}, will receive frames from Redis", _agentId);
                }
                
                return subscriber;
            }
            else
            {
                // Локальный режим: используем FFmpeg напрямую
                // Запускаем FFmpeg только при первом подписчике
                if (_ffmpegProcess == null || _ffmpegProcess.HasExited)
                {
                    StartFFmpeg();
                }
                
                // The subscriber is added after FFmpeg starts, so the read task may send a few
                // frames before this viewer is in the dictionary.
                var subscriber = new FrameSubscriber(GetAdaptiveQueueSize(), _getTotalSubscribersCountFunc != null ? GetAdaptiveQueueSize : null);
                _subscribers.TryAdd(subscriber.Id, subscriber);
                _logger?.LogDebug("Viewer {SubscriberId} subscribed to agent {AgentId}, total viewers: {Viewers}",
                    subscriber.Id, _agentId, _subscribers.Count);
                
                return subscriber;
            }
        }
    }

    /// <summary>
    /// Отписывается от получения кадров. В режиме Redis останавливает only local channel subscription.
    /// </summary>
    public void Unsubscribe(Guid subscriberId)
    {
        lock (_lock)
        {
            if (_redisBroadcaster != null)
            {
                // В режиме Redis: отписываем только локальный канал
                _redisBroadcaster.Unsubscribe(subscriberId);
                _logger?.LogDebug("Viewer {SubscriberId} unsubscribed from Redis broadcast for agent {AgentId}", subscriberId, _agentId);
                
                // In Redis mode FFmpeg is not stopped here even at zero local viewers; the read
                // loop stops restarting only when Viewers reaches 0.
                if (_redisBroadcaster.Viewers == 0)
                {
                    _logger?.LogDebug("Node has 0 local viewers for agent {AgentId}, isPrimary: {IsPrimary}", _agentId, _isPrimaryNode);
                }
            }
            else
            {
                // Локальный режим: останавливаем FFmpeg если нет подписчиков
                if (_subscribers.TryRemove(subscriberId, out var subscriber))
                {
                    // Disposing the subscriber makes any pending GetNextFrameAsync return null
                    // instead of waiting forever.
                    subscriber.Dispose();
                    _logger?.LogDebug("Viewer {SubscriberId} unsubscribed from agent {AgentId}, remaining viewers: {Viewers}",
                        subscriberId, _agentId, _subscribers.Count);
                }
                
                // Если больше нет подписчиков - останавливаем FFmpeg
                if (_subscribers.Count == 0)
                {
                    StopFFmpeg();
                }
            }
        }
    }

    /// <summary>
    /// Запускает FFmpeg процесс и начинает чтение кадров.
    /// </summary>
    private void StartFFmpeg()
    {
        // A new token source per start, so cancelling an old read loop never affects the new one.
        // An earlier read loop is cancelled first so that it cannot replace the new process.
        _cancellationTokenSource?.Cancel();
        _cancellationTokenSource?.Dispose();
        _ffmpegProcess?.Dispose();
        _cancellationTokenSource = new CancellationTokenSource();
        _ffmpegProcess = StartFFmpegProcess();
        // The lambda reads the field when it runs, and StopFFmpeg can null it first; the token is
        // captured only at that point.
        _readTask = Task.Run(() => ReadAndBroadcastFrames(_cancellationTokenSource.Token));
    }

    /// <summary>
    /// Creates and starts FFmpeg process for RTSP stream reading with MJPEG output.
    /// </summary>
    private Process StartFFmpegProcess()
    {
        // ArgumentList quotes each item, so a URL with spaces or special characters stays one
        // argument. The output is MJPEG on stdout ("-"), and packets are flushed so each frame
        // arrives without waiting for a buffer to fill.
        var arguments = new[]
        {
            "-fflags", "nobuffer", "-flags", "low_delay",
            "-rtsp_transport", DefaultRtspTransport,
            "-i", _rtspUrl,
            "-f", "mjpeg",
            "-q:v", $"{_options.JpegQuality}",
            "-r", $"{_options.FrameRate}",
            "-flush_packets", "1", "-"
        };

        var startInfo = new ProcessStartInfo
        {
            FileName = "ffmpeg",
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            CreateNoWindow = true
        };
        foreach (var argument in arguments)
        {
            startInfo.ArgumentList.Add(argument);
        }

        _logger?.LogInformation("Starting FFmpeg for agent {AgentId} with URL {RtspUrl}", _agentId, MaskRtspUrl(_rtspUrl));

        // Process.Start returns null only when no new process was started; that is turned into an
        // exception so callers never hold a null process.
        var process = Process.Start(startInfo) ?? throw new InvalidOperationException("Failed to start FFmpeg process for agent " + _agentId);

        // Чтение stderr для диагностики
        _ = Task.Run(async () =>
        {
            try
            {
                var streamInfoLogged = false;
                // A line that ReadLineAsync returns as null at end of stream loops again until
                // HasExited becomes true.
                while (!process.HasExited)
                {
                    var line = await process.StandardError.ReadLineAsync();
                    if (!string.IsNullOrEmpty(line))
                    {
                        // Логируем только ошибки и предупреждения как Warning
                        if (line.Contains("error", StringComparison.OrdinalIgnoreCase) ||
                            line.Contains("failed", StringComparison.OrdinalIgnoreCase) ||
                            line.Contains("invalid", StringComparison.OrdinalIgnoreCase) ||
                            line.Contains("warning", StringComparison.OrdinalIgnoreCase))
                        {
                            _logger?.LogWarning("FFmpeg [{AgentId}]: {Error}", _agentId, line);
                        }
                        // Используем Information для первой строки с информацией о потоке
                        else if (!streamInfoLogged && line.Contains("Stream #0:0"))
                        {
                            _logger?.LogInformation("FFmpeg [{AgentId}]: Connected to stream - {StreamInfo}", _agentId, line.Trim());
                            streamInfoLogged = true; // Чтобы не логировать много раз
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Error reading FFmpeg stderr for agent {AgentId}", _agentId);
            }
        });

        _logger?.LogInformation("FFmpeg process started successfully for agent {AgentId}, PID: {ProcessId}", _agentId, process.Id);
        return process;
    }

    /// <summary>
    /// Останавливает FFmpeg процесс (только для локального режима).
    /// </summary>
    private void StopFFmpeg()
    {
        _logger?.LogInformation("No more viewers for agent {AgentId}, stopping FFmpeg process", _agentId);
        
        // Отменяем чтение
        try
        {
            // Cancelling first lets the read loop exit through cancellation rather than treat the
            // kill as a crash and restart FFmpeg.
            _cancellationTokenSource?.Cancel();
        }
        catch (Exception ex)
        {
            _logger?.LogWarning(ex, "Error cancelling read task for agent {AgentId}", _agentId);
        }

        // Убиваем FFmpeg процесс
        try
        {
            if (_ffmpegProcess is { HasExited: false })
            {
                _ffmpegProcess.Kill();
                // Waits at most 1 second; the process is disposed afterwards whether it has exited
                // or not.
                _ffmpegProcess.WaitForExit(1000);
                _logger?.LogInformation("FFmpeg process killed for agent {AgentId}", _agentId);
            }
        }
        catch (Exception ex)
        {
            _logger?.LogWarning(ex, "Error killing FFmpeg process for agent {AgentId}", _agentId);
        }

        _ffmpegProcess?.Dispose();
        _ffmpegProcess = null;
        _cancellationTokenSource?.Dispose();
        _cancellationTokenSource = null;
        _readTask = null;
    }

    /// <summary>
    /// Читает кадры из FFmpeg stdout и рассылает подписчикам или публикует в Redis.
    /// Ограничивает количество перезапусков FFmpeg (StreamRestartMaxRetries) при неожиданном завершении.
    /// </summary>
    private async Task ReadAndBroadcastFrames(CancellationToken ct)
    {
        // Counts consecutive failed restarts; the first frame after a restart sets it back to 0,
        // so the limit applies only to restarts in a row that produce no frames.
        var retryAttempt = 0;
        
        while (!ct.IsCancellationRequested)
        {
            try
            {
                if (_ffmpegProcess == null) break;

                // The stream is fetched again on every outer pass because a restart replaces
                // _ffmpegProcess.
                var stream = _ffmpegProcess.StandardOutput.BaseStream;
                var frameCount = 0;

                while (!ct.IsCancellationRequested && !_ffmpegProcess.HasExited)
                {
                    var frame = await ReadJpegFrameAsync(stream, ct);

                    if (frame == null)
                    {
                        _logger?.LogWarning("No more frames from FFmpeg for agent {AgentId}, frames broadcast: {FrameCount}", _agentId, frameCount);
                        break;
                    }

                    frameCount++;
                    if (frameCount == 1)
                    {
                        _logger?.LogInformation("First frame received from FFmpeg for agent {AgentId}", _agentId);
                        retryAttempt = 0; // Сбрасываем счётчик после успешного чтения
                    }
                    
                    // Если используем Redis broadcast - отправляем в Redis
                    if (_redisBroadcaster != null)
                    {
                        // Awaited per frame, so a slow publish slows reading; FFmpeg output then
                        // backs up in the pipe.
                        await _redisBroadcaster.PublishFrameAsync(frame, ct);
                    }
                    else 
                    {
                        // Локальный режим - рассылаем всем подписчикам
                        foreach (var subscriber in _subscribers.Values)
                        {
                            // The same array goes to every subscriber, so consumers must not
                            // modify frame bytes.
                            subscriber.EnqueueFrame(frame);
                        }
                    }
                }

                _logger?.LogInformation("Frame reading stopped for agent {AgentId}, total frames: {FrameCount}", _agentId, frameCount);
            }
            catch (OperationCanceledException)
            {
                _logger?.LogInformation("Frame reading cancelled for agent {AgentId}", _agentId);
                break;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Error reading frames for agent {AgentId}", _agentId);
            }

            // FFmpeg вылетел — пробуем перезапустить если есть подписчики
            if (ct.IsCancellationRequested) break;
            
            // The restart decision uses the viewers of this node only; in Redis mode that is the
            // broadcaster's local count.
            bool hasViewers = _redisBroadcaster != null ? _redisBroadcaster.Viewers > 0 : _subscribers.Count > 0;
            if (!hasViewers || retryAttempt >= _options.StreamRestartMaxRetries)
            {
                if (retryAttempt >= _options.StreamRestartMaxRetries)
                {
                    _logger?.LogWarning("FFmpeg restart limit reached for agent {AgentId} ({Max} attempts), giving up", _agentId, _options.StreamRestartMaxRetries);
                }
                break;
            }

            retryAttempt++;
            _logger?.LogWarning("FFmpeg exited for agent {AgentId}, restarting (attempt {Attempt}/{Max}) in {Delay}s",
                _agentId, retryAttempt, _options.StreamRestartMaxRetries, _options.StreamRestartDelaySeconds);

            try
            {
                // The delay honours the token, so StopFFmpeg during the wait ends the loop without
                // restarting.
                await Task.Delay(TimeSpan.FromSeconds(_options.StreamRestartDelaySeconds), ct);
            }
            catch (OperationCanceledException)
            {
                break;
            }

            // Перезапускаем FFmpeg (блокировка на случай конкурентного доступа)
            lock (_lock)
            {
                // Checked again under the lock, because StopFFmpeg may have cancelled while this
                // task waited for it.
                if (ct.IsCancellationRequested) break;
                
                _ffmpegProcess?.Dispose();
                _ffmpegProcess = null;
                
                try
                {
                    _ffmpegProcess = StartFFmpegProcess();
                }
                catch (Exception ex)
                {
                    _logger?.LogError(ex, "Failed to restart FFmpeg for agent {AgentId}", _agentId);
                    break;
                }
            }
        }
        
        // Если чтение завершилось не по отмене - сигнализируем подписчикам об окончании потока
        if (!ct.IsCancellationRequested)
        {
            // Complete wakes each waiting reader once; GetNextFrameAsync then finds an empty queue
            // and returns null.
            foreach (var subscriber in _subscribers.Values)
            {
                subscriber.Complete();
            }
        }
    }
    
    /// <summary>
    /// Читает один JPEG кадр из потока
    /// </summary>
    private static async Task<byte[]?> ReadJpegFrameAsync(Stream stream, CancellationToken ct)
    {
        // Bytes are collected one at a time; each call starts a new buffer, so bytes before a
        // start marker are dropped.
        var buffer = new List<byte>();
        var started = false;
        var prev = 0;
        var singleByteBuffer = new byte[1];

        while (!ct.IsCancellationRequested)
        {
            if (await stream.ReadAsync(singleByteBuffer, 0, 1, ct).ConfigureAwait(false) == 0)
            {
                // Stream may be momentarily empty under I/O pressure; retry once
                // after a short delay before concluding FFmpeg has exited.
                await Task.Delay(10, ct).ConfigureAwait(false);
                // Two empty reads, 10 ms apart, are taken as end of stream.
                if (await stream.ReadAsync(singleByteBuffer, 0, 1, ct).ConfigureAwait(false) == 0)
                    return null;
            }

            var curr = singleByteBuffer[0];

            // JPEG начинается с FF D8
            if (prev == 0xFF && curr == 0xD8)
            {
                // A new FF D8 restarts the frame, which drops a partial frame that had no end
                // marker.
                buffer.Clear();
                buffer.Add((byte)prev);
                started = true;
            }

            if (started)
            {
                buffer.Add(curr);
            }

            // JPEG заканчивается FF D9
            if (started && prev == 0xFF && curr == 0xD9)
            {
                break;
            }

            prev = curr;
        }

        // Cancellation or the end of the stream before an end marker can return a partial frame;
        // with no start marker seen the result is null.
        return buffer.Count > 0 ? buffer.ToArray() : null;
    }

    public void Dispose()
    {
        lock (_lock)
        {
            // Принудительно убиваем FFmpeg процесс если он запущен
            if (_ffmpegProcess is { HasExited: false })
            {
                try
                {
                    _cancellationTokenSource?.Cancel();
                    _ffmpegProcess.Kill();
                    _ffmpegProcess.WaitForExit(1000);
                    _ffmpegProcess.Dispose();
                }
                catch
                {
                    // Intentionally suppressed - best-effort cleanup during disposal
                }
            }
            
            _cancellationTokenSource?.Dispose();
            
            // PRIMARY node: release primary status
            if (_isPrimaryNode && _onPrimaryReleased != null)
            {
                try
                {
                    // Blocks on the async callback while holding _lock, so the callback must not
                    // call back into this proxy.
                    _onPrimaryReleased().GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    _logger?.LogError(ex, "Error releasing primary status for agent {AgentId}", _agentId);
                }
            }
            
            // Only local-mode subscribers are disposed here; Redis subscribers belong to the
            // broadcaster.
            foreach (var subscriber in _subscribers.Values)
            {
                subscriber.Dispose();
            }
            _subscribers.Clear();
        }
    }
    
    // Compiled regex для маскировки credentials в RTSP URL
    private static readonly System.Text.RegularExpressions.Regex CredentialsRegex = 
        new(@"(rtsp://)[^:]+:[^@]+@", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Compiled);
}
