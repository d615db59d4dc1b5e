using System.Collections.Concurrent;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using GalmeRo.Common.AgentProxy;
using GalmeRo.Common.Configuration;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Services.Abstractions;
using StackExchange.Redis;

namespace GalmeRo.BusinessLogic.Services;

/// <summary>
/// Native agent stream registry with Redis-based distributed locking for multi-pod support.
/// Architecture: Primary pod owns native agent proxy, secondary pods consume Redis stream.
/// </summary>
public class AgentNativeRedisStreamRegistry : IStreamRegistry
{
    private readonly IConnectionMultiplexer _connectionMultiplexer;
    private readonly IDatabase _redis;
    private readonly string _currentNodeId;
    private readonly string _rtspBaseUrl;
    private readonly ILoggerFactory _loggerFactory;
    private readonly ILogger _logger;
    private readonly StreamingOptions _options;

    // Primary streams owned by this pod
    private readonly ConcurrentDictionary<string, NativeAgentStreamProxy> PrimaryStreamProxyCache = new();

    // Secondary streams (local cache for stream status)
    private readonly ConcurrentDictionary<string, NativeAgentStreamProxy> SecondaryStreamProxyCache = new();

    // Redis broadcasters (shared between primary and secondaries)
    private readonly ConcurrentDictionary<string, RedisFrameBroadcaster> RedisBroadcasterCache = new();

    // Heartbeat cancellation tokens (for extending primary lock TTL)
    private readonly ConcurrentDictionary<string, CancellationTokenSource> HeartbeatCancellations = new();

    // Per-agent locks for thread-safe creation (in-process)
    private readonly ConcurrentDictionary<string, SemaphoreSlim> AgentLocks = new();

    // Redis key prefixes
    private const string PrimaryKeyPrefix = "stream-primary:";
    /// <summary>
    /// The lock expires 30s after the last refresh. With a 10s heartbeat, two refreshes can fail in
    /// a row before another pod can claim the agent.
    /// </summary>
    private const int PrimaryTtlSeconds = 30; // Must be refreshed every 10-20s
    private const int PrimaryHeartbeatIntervalSeconds = 10; // Heartbeat interval

    public AgentNativeRedisStreamRegistry(
        IConnectionMultiplexer muxer,
        string nodeId,
        IConfiguration configuration,
        ILoggerFactory loggerFactory,
        StreamingOptions? options = null)
    {
        _connectionMultiplexer = muxer;
        _redis = muxer.GetDatabase();
        _rtspBaseUrl = configuration.GetRtspConnectionString();
        _currentNodeId = nodeId;
        _loggerFactory = loggerFactory;
        _logger = loggerFactory.CreateLogger<AgentNativeRedisStreamRegistry>();
        _options = options ?? new StreamingOptions();
    }

    /// <summary>
    /// Lookups check the primary cache before the secondary one. Creation is serialized per agent,
    /// so concurrent callers for one agent get the same proxy instance.
    /// </summary>
    public async Task<IAgentStreamProxy> GetOrCreateAsync(string agentId)
    {
        if (string.IsNullOrEmpty(agentId))
            throw new ArgumentNullException(nameof(agentId));

        // Fast path: check local cache first
        if (PrimaryStreamProxyCache.TryGetValue(agentId, out var existingPrimary))
            return existingPrimary;

        if (SecondaryStreamProxyCache.TryGetValue(agentId, out var existingSecondary))
            return existingSecondary;

        // Get per-agent lock (in-process synchronization)
        var agentLock = AgentLocks.GetOrAdd(agentId, _ => new SemaphoreSlim(1, 1));
        // Waits with no timeout or cancellation. One slow Redis round trip in
        // TryBecomePrimaryAsync holds back every caller for the same agent.
        await agentLock.WaitAsync().ConfigureAwait(false);

        try
        {
            // Re-check cache after acquiring lock
            if (PrimaryStreamProxyCache.TryGetValue(agentId, out existingPrimary))
                return existingPrimary;

            // This second check matters because another caller may have finished creation while
            // this one was waiting on the semaphore.
            if (SecondaryStreamProxyCache.TryGetValue(agentId, out existingSecondary))
                return existingSecondary;

            // Get or create Redis broadcaster (shared)
            var broadcaster = RedisBroadcasterCache.GetOrAdd(agentId, id =>
            {
                var broadcasterLogger = _loggerFactory.CreateLogger<RedisFrameBroadcaster>();
                return new RedisFrameBroadcaster(_connectionMultiplexer, id, broadcasterLogger);
            });

            // Try to become PRIMARY with Redis locking
            var isPrimary = await TryBecomePrimaryAsync(agentId).ConfigureAwait(false);

            if (isPrimary)
            {
                // This pod is PRIMARY - create native agent proxy
                var primaryProxy = new NativeAgentStreamProxy(
                    agentId,
                    _rtspBaseUrl,
                    _loggerFactory.CreateLogger<NativeAgentStreamProxy>(),
                    _options,
                    redisBroadcaster: broadcaster,
                    isPrimaryNode: true,
                    onPrimaryReleased: () => ReleasePrimaryAsync(agentId)
                );

                // The proxy must be in the cache before the heartbeat starts. The heartbeat loop
                // exits as soon as it finds no entry for the agent.
                PrimaryStreamProxyCache[agentId] = primaryProxy;

                // Start heartbeat to extend lock TTL
                StartPrimaryHeartbeat(agentId);

                return primaryProxy;
            }
            else
            {
                // This pod is SECONDARY - consume from Redis
                var secondaryProxy = new NativeAgentStreamProxy(
                    agentId,
                    _rtspBaseUrl,
                    _loggerFactory.CreateLogger<NativeAgentStreamProxy>(),
                    _options,
                    redisBroadcaster: broadcaster,
                    isPrimaryNode: false
                );

                SecondaryStreamProxyCache[agentId] = secondaryProxy;

                return secondaryProxy;
            }
        }
        finally
        {
            agentLock.Release();
        }
    }

    /// <summary>
    /// Try to become PRIMARY for the agent using Redis distributed locking.
    /// Uses C# StringSetAsync with When.NotExists + TTL.
    /// </summary>
    private async Task<bool> TryBecomePrimaryAsync(string agentId)
    {
        // The key holds the owning node id as its value. Ownership checks compare against
        // _currentNodeId, so each node needs a distinct id.
        var key = PrimaryKeyPrefix + agentId;
        var ttl = TimeSpan.FromSeconds(PrimaryTtlSeconds);

        try
        {
            // Atomic set-if-not-exists with TTL using C# API
            var acquired = await _redis.StringSetAsync(
                key,
                _currentNodeId,
                ttl,
                when: When.NotExists).ConfigureAwait(false);

            // A false result means the key already exists. It may belong to this node, for example
            // when the local cache was cleared but the lock has not yet expired.
            if (acquired)
            {
                // Successfully became PRIMARY
                _logger.LogInformation("Became PRIMARY for agent {AgentId} (new)", agentId);
                return true;
            }

            // Check if we're already the PRIMARY (for retry scenarios)
            var currentPrimary = await _redis.StringGetAsync(key).ConfigureAwait(false);
            // The GET and EXPIRE that follow are two separate commands. The key can expire or
            // change owner between them.
            if (currentPrimary == _currentNodeId)
            {
                // We're already PRIMARY, extend TTL
                await _redis.KeyExpireAsync(key, ttl).ConfigureAwait(false);
                _logger.LogDebug("Already PRIMARY for agent {AgentId}, extended TTL", agentId);
                return true;
            }

            // Another pod is PRIMARY
            _logger.LogDebug("Node {PrimaryNode} is PRIMARY for agent {AgentId}, becoming SECONDARY",
                currentPrimary.ToString(), agentId);
            return false;
        }
        catch (RedisConnectionException ex)
        {
            // Redis connection failed - become SECONDARY to avoid split-brain
            _logger.LogError(ex, "Redis connection failed for agent {AgentId}, becoming SECONDARY to avoid split-brain", agentId);
            // Only connection failures are caught here. Any other Redis exception propagates to
            // GetOrCreateAsync, after the semaphore is released in its finally block.
            return false;
        }
    }

    /// <summary>
    /// Start heartbeat to extend PRIMARY lock TTL.
    /// Prevents other pods from taking over while this one is still active.
    /// </summary>
    private void StartPrimaryHeartbeat(string agentId)
    {
        // A new token is created every time. An older heartbeat for the same agent is cancelled
        // and replaced, so at most one loop per agent keeps running.
        var cts = new CancellationTokenSource();

        // Cancel existing heartbeat if any
        HeartbeatCancellations.AddOrUpdate(agentId, cts, (_, existingCts) =>
        {
            existingCts.Cancel();
            existingCts.Dispose();
            return cts;
        });

        _ = Task.Run(async () =>
        {
            var key = PrimaryKeyPrefix + agentId;
            var ttl = TimeSpan.FromSeconds(PrimaryTtlSeconds);
            var interval = TimeSpan.FromSeconds(PrimaryHeartbeatIntervalSeconds);

            // The loop runs until it is cancelled, the proxy leaves the primary cache, or
            // ownership is lost. Other errors are logged and the loop retries after the next
            // interval.
            while (!cts.Token.IsCancellationRequested && PrimaryStreamProxyCache.ContainsKey(agentId))
            {
                try
                {
                    // The delay comes first, so the first refresh lands about 10s after
                    // acquisition. That leaves roughly 20s of TTL to spare.
                    await Task.Delay(interval, cts.Token).ConfigureAwait(false);

                    // Verify we're still the PRIMARY and extend TTL
                    var currentPrimary = await _redis.StringGetAsync(key).ConfigureAwait(false);
                    if (currentPrimary == _currentNodeId)
                    {
                        await _redis.KeyExpireAsync(key, ttl).ConfigureAwait(false);
                        _logger.LogTrace("Heartbeat: extended TTL for agent {AgentId}", agentId);
                    }
                    else
                    {
                        _logger.LogWarning("Lost PRIMARY status for agent {AgentId}, current primary: {Primary}",
                            agentId, currentPrimary.ToString());
                        // Losing ownership stops the heartbeat and drops the cached primary proxy.
                        if (PrimaryStreamProxyCache.TryRemove(agentId, out var lostProxy))
                            lostProxy.Dispose();
                        break; // Stop heartbeat, primary status lost
                    }
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Heartbeat error for agent {AgentId}", agentId);
                }
            }

            _logger.LogDebug("Heartbeat stopped for agent {AgentId}", agentId);
        }, cts.Token);
    }

    /// <summary>
    /// Release PRIMARY status and cleanup resources.
    /// </summary>
    private async Task ReleasePrimaryAsync(string agentId)
    {
        // Cancel heartbeat
        if (HeartbeatCancellations.TryRemove(agentId, out var cts))
        {
            // The CancellationTokenSource is removed from the map before it is cancelled. A
            // concurrent RemoveAsync therefore cannot dispose it twice.
            await cts.CancelAsync();
            cts.Dispose();
        }

        // Release Redis lock using Lua script for atomic check-and-delete
        var key = PrimaryKeyPrefix + agentId;
        try
        {
            // Only delete if we own the lock (value == our node ID)
            var script = @"
                if redis.call('get', KEYS[1]) == ARGV[1] then
                    return redis.call('del', KEYS[1])
                else
                    return 0
                end";

            await _redis.ScriptEvaluateAsync(script,
                [key],
                [_currentNodeId]).ConfigureAwait(false);

            _logger.LogInformation("Released PRIMARY status for agent {AgentId}", agentId);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to release PRIMARY status for agent {AgentId}", agentId);
        }
    }

    public async Task RemoveAsync(string agentId)
    {
        if (string.IsNullOrEmpty(agentId))
            return;

        // Cancel heartbeat
        if (HeartbeatCancellations.TryRemove(agentId, out var cts))
        {
            await cts.CancelAsync();
            cts.Dispose();
        }

        // Release PRIMARY status
        await ReleasePrimaryAsync(agentId).ConfigureAwait(false);

        // Dispose and remove native agent proxy
        if (PrimaryStreamProxyCache.TryRemove(agentId, out var primaryProxy))
        {
            primaryProxy.Dispose();
        }

        if (SecondaryStreamProxyCache.TryRemove(agentId, out var secondaryProxy))
        {
            secondaryProxy.Dispose();
        }

        // Dispose broadcaster
        if (RedisBroadcasterCache.TryRemove(agentId, out var broadcaster))
        {
            broadcaster.Dispose();
        }

        // The per-agent lock is kept: callers may still hold or wait on it, and later
        // creations for this agent must share the same instance.

        _logger.LogInformation("Native stream proxy removed for agent {AgentId}", agentId);
    }

    public async Task<IEnumerable<string>> GetActiveAgentsAsync()
    {
        try
        {
            // Get all PRIMARY keys from Redis
            var server = _connectionMultiplexer.GetServer(_connectionMultiplexer.GetEndPoints().First());
            // Scans keys only on the first endpoint. The result lists agents that hold a live lock
            // on any node, not the agents cached by this one.
            var keys = server.Keys(pattern: $"{PrimaryKeyPrefix}*");

            // Replace removes every occurrence of the prefix, not just the leading one.
            return keys.Select(k => k.ToString().Replace(PrimaryKeyPrefix, "")).ToList();
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to get active agents from Redis");
            // Fallback to local cache
            return PrimaryStreamProxyCache.Keys.Union(SecondaryStreamProxyCache.Keys);
        }
    }

    public int GetTotalSubscribersCount()
    {
        var primaryCount = PrimaryStreamProxyCache.Values.Sum(proxy => proxy.Viewers);
        var secondaryCount = SecondaryStreamProxyCache.Values.Sum(proxy => proxy.Viewers);
        return primaryCount + secondaryCount;
    }

    public int GetActiveStreamsCount()
    {
        // Counts only streams cached on this node, so the MaxConcurrentStreams cap applies per
        // node, not across the cluster.
        return PrimaryStreamProxyCache.Count + SecondaryStreamProxyCache.Count;
    }

    public bool CanCreateStream()
    {
        // Nothing in this class enforces the cap. Callers must check it before GetOrCreateAsync.
        return GetActiveStreamsCount() < _options.MaxConcurrentStreams;
    }
}
