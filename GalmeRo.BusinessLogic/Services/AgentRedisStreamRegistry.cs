/*
 * Keeps one stream proxy per agent on this node and uses a Redis key with a time-to-live to elect
 * one primary node per agent across nodes. GetOrCreateAsync tries to claim the key: the winner
 * builds a primary proxy and starts a heartbeat that keeps renewing the key, and any other node
 * builds a secondary proxy. Both kinds share a per-agent Redis frame broadcaster. The primary
 * proxy calls back into ReleasePrimaryAsync when it gives up the role, and RemoveAsync tears down
 * the heartbeat, the key, the proxies and the broadcaster for an agent.
 */
using System.Collections.Concurrent;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using GalmeRo.Common.AgentProxy;
using GalmeRo.Common.Configuration;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Services.Abstractions;
using StackExchange.Redis;

namespace GalmeRo.BusinessLogic.Services;

public class AgentRedisStreamRegistry : IStreamRegistry
{
    private readonly IConnectionMultiplexer _connectionMultiplexer;
    private readonly IDatabase _redis;
    private readonly string _rtspBaseUrl;

    private const string PrimaryKeyPrefix = "stream-ffmpeg-primary:";
    /// <summary>
    /// The key is renewed every 10 seconds with a 30-second lifetime, so if a primary stops
    /// renewing, the key lapses within 30 seconds of the last renewal and another node can claim
    /// it.
    /// </summary>
    private const int PrimaryTtlSeconds = 30;
    private const int PrimaryHeartbeatIntervalSeconds = 10;

    private readonly string _currentNodeId;
    private readonly ILoggerFactory _loggerFactory;
    private readonly ILogger _logger;
    private readonly StreamingOptions _options;

    /// <summary>
    /// GetOrCreateAsync puts each agent into only one of these two caches; the heartbeat loop
    /// treats presence in the primary cache as its signal to keep running.
    /// </summary>
    private readonly ConcurrentDictionary<string, AgentStreamProxy> PrimaryStreamProxyCache = new();
    private readonly ConcurrentDictionary<string, AgentStreamProxy> SecondaryStreamProxyCache = new();
    private readonly ConcurrentDictionary<string, RedisFrameBroadcaster> RedisBroadcasterCache = new();
    private readonly ConcurrentDictionary<string, CancellationTokenSource> HeartbeatCancellations = new();
    /// <summary>
    /// One semaphore per agent serializes creation, so concurrent callers cannot both build a proxy
    /// or both try to claim the key.
    /// </summary>
    private readonly ConcurrentDictionary<string, SemaphoreSlim> AgentLocks = new();

    public AgentRedisStreamRegistry(IConnectionMultiplexer muxer,
        string nodeId,
        IConfiguration configuration,
        ILoggerFactory loggerFactory,
        StreamingOptions options = null)
    {
        _connectionMultiplexer = muxer;
        _redis = muxer.GetDatabase();
        _rtspBaseUrl = configuration.GetRtspConnectionString();
        _currentNodeId = nodeId;
        _loggerFactory = loggerFactory;
        _logger = loggerFactory.CreateLogger<AgentRedisStreamRegistry>();
        _options = options ?? new StreamingOptions();
    }

    public async Task<IAgentStreamProxy> GetOrCreateAsync(string agentId)
    {
        if (string.IsNullOrEmpty(agentId))
            throw new ArgumentNullException(nameof(agentId));

        // Lock-free fast path; the checks are repeated after taking the lock because another
        // caller may have created the proxy meanwhile.
        if (PrimaryStreamProxyCache.TryGetValue(agentId, out var existingPrimary))
        {
            return existingPrimary;
        }

        if (SecondaryStreamProxyCache.TryGetValue(agentId, out var existingSecondary))
        {
            return existingSecondary;
        }

        var agentLock = AgentLocks.GetOrAdd(agentId, _ => new SemaphoreSlim(1, 1));

        await agentLock.WaitAsync().ConfigureAwait(false);
        try
        {
            if (PrimaryStreamProxyCache.TryGetValue(agentId, out existingPrimary))
            {
                return existingPrimary;
            }
            if (SecondaryStreamProxyCache.TryGetValue(agentId, out existingSecondary))
            {
                return existingSecondary;
            }

            // The broadcaster stays cached when the heartbeat drops a lost primary proxy; only
            // RemoveAsync disposes it.
            var broadcaster = RedisBroadcasterCache.GetOrAdd(agentId, id =>
            {
                var broadcasterLogger = _loggerFactory.CreateLogger<RedisFrameBroadcaster>();
                return new RedisFrameBroadcaster(_connectionMultiplexer, id, broadcasterLogger);
            });

            // Redis errors other than a connection failure propagate from here, and the finally
            // block still releases the lock.
            var isPrimary = await TryBecomePrimaryAsync(agentId).ConfigureAwait(false);

            if (isPrimary)
            {
                var proxy = new AgentStreamProxy(
                    agentId,
                    _rtspBaseUrl,
                    _loggerFactory.CreateLogger<AgentStreamProxy>(),
                    _options,
                    redisBroadcaster: broadcaster,
                    isPrimaryNode: true,
                    onPrimaryReleased: () => ReleasePrimaryAsync(agentId));

                // Cached before the heartbeat starts, because the heartbeat loop exits as soon as
                // the agent is missing from the primary cache.
                PrimaryStreamProxyCache[agentId] = proxy;

                StartPrimaryHeartbeat(agentId);

                return proxy;
            }
            else
            {
                var proxy = new AgentStreamProxy(
                    agentId,
                    _rtspBaseUrl,
                    _loggerFactory.CreateLogger<AgentStreamProxy>(),
                    _options,
                    redisBroadcaster: broadcaster,
                    isPrimaryNode: false);

                SecondaryStreamProxyCache[agentId] = proxy;

                return proxy;
            }
        }
        finally
        {
            agentLock.Release();
        }
    }

    private async Task<bool> TryBecomePrimaryAsync(string agentId)
    {
        var key = PrimaryKeyPrefix + agentId;
        var ttl = TimeSpan.FromSeconds(PrimaryTtlSeconds);

        try
        {
            // SET with NotExists claims the key atomically only if no node holds it, storing this
            // node id with the 30-second lifetime.
            var acquired = await _redis.StringSetAsync(key, _currentNodeId, ttl, When.NotExists).ConfigureAwait(false);

            if (acquired)
            {
                _logger.LogInformation("Became PRIMARY for agent {AgentId} (new)", agentId);
                return true;
            }

            var currentPrimary = await _redis.StringGetAsync(key).ConfigureAwait(false);

            // If the key already holds this node id, the node stays primary and renews the
            // lifetime.
            if (currentPrimary == _currentNodeId)
            {
                await _redis.KeyExpireAsync(key, ttl).ConfigureAwait(false);
                _logger.LogDebug("Already PRIMARY for agent {AgentId}, extended TTL", agentId);
                return true;
            }

            _logger.LogDebug("Node {PrimaryNode} is PRIMARY for agent {AgentId}, becoming SECONDARY",
                currentPrimary.ToString(), agentId);
            return false;
        }
        catch (RedisConnectionException ex)
        {
            _logger.LogError(ex, "Redis connection failed for agent {AgentId}, becoming SECONDARY to avoid split-brain", agentId);
            return false;
        }
    }

    private void StartPrimaryHeartbeat(string agentId)
    {
        var cts = new CancellationTokenSource();
        // An earlier heartbeat for the same agent is cancelled and disposed, so only one loop
        // renews the key.
        HeartbeatCancellations.AddOrUpdate(agentId, cts, (_, existing) =>
        {
            existing.Cancel();
            existing.Dispose();
            return cts;
        });

        _ = Task.Run(async () =>
        {
            var key = PrimaryKeyPrefix + agentId;
            var ttl = TimeSpan.FromSeconds(PrimaryTtlSeconds);
            var interval = TimeSpan.FromSeconds(PrimaryHeartbeatIntervalSeconds);

            while (!cts.Token.IsCancellationRequested && PrimaryStreamProxyCache.ContainsKey(agentId))
            {
                try
                {
                    // The delay comes first, so the first renewal happens one interval after the
                    // key was claimed.
                    await Task.Delay(interval, cts.Token).ConfigureAwait(false);

                    var currentPrimary = await _redis.StringGetAsync(key).ConfigureAwait(false);
                    if (currentPrimary == _currentNodeId)
                    {
                        await _redis.KeyExpireAsync(key, ttl).ConfigureAwait(false);
                        _logger.LogTrace("Heartbeat: extended TTL for agent {AgentId}", agentId);
                    }
                    else
                    {
                        // Another node owns the key or it expired. This node drops and disposes
                        // its primary proxy without putting a secondary in its place, so the next
                        // GetOrCreateAsync call decides the role again.
                        _logger.LogWarning("Lost PRIMARY status for agent {AgentId}, current primary: {Primary}",
                            agentId, currentPrimary.ToString());
                        if (PrimaryStreamProxyCache.TryRemove(agentId, out var lostProxy))
                        {
                            lostProxy.Dispose();
                        }
                        break;
                    }
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    // Other errors are logged and the loop tries again after the next interval.
                    _logger.LogError(ex, "Heartbeat error for agent {AgentId}", agentId);
                }
            }

            _logger.LogDebug("Heartbeat stopped for agent {AgentId}", agentId);
        }, cts.Token);
    }

    private async Task ReleasePrimaryAsync(string agentId)
    {
        // Stopping the heartbeat first keeps it from renewing the key right after it is deleted.
        if (HeartbeatCancellations.TryRemove(agentId, out var cts))
        {
            cts.Cancel();
            cts.Dispose();
        }

        var key = PrimaryKeyPrefix + agentId;

        try
        {
            // The compare-and-delete runs as one Lua script, so the key is deleted only while it
            // still holds this node's id; a key claimed by another node is left as it is.
            const string script = @"
                if redis.call('get', KEYS[1]) == ARGV[1] then
                    return redis.call('del', KEYS[1])
                else
                    return 0
                end";

            await _redis.ScriptEvaluateAsync(script, new RedisKey[] { key }, new RedisValue[] { _currentNodeId }).ConfigureAwait(false);
            _logger.LogInformation("Released PRIMARY status for agent {AgentId}", agentId);
        }
        catch (Exception ex)
        {
            // Failures are swallowed; an undeleted key expires on its own 30 seconds after its
            // last renewal.
            _logger.LogError(ex, "Failed to release PRIMARY status for agent {AgentId}", agentId);
        }
    }

    public async Task RemoveAsync(string agentId)
    {
        if (string.IsNullOrEmpty(agentId)) return;

        if (HeartbeatCancellations.TryRemove(agentId, out var cts))
        {
            cts.Cancel();
            cts.Dispose();
        }

        // The heartbeat is already gone here, and the key is deleted only if this node holds it,
        // so for a secondary agent the key stays as it is.
        await ReleasePrimaryAsync(agentId).ConfigureAwait(false);

        if (PrimaryStreamProxyCache.TryRemove(agentId, out var primaryProxy))
        {
            primaryProxy.Dispose();
        }

        if (SecondaryStreamProxyCache.TryRemove(agentId, out var secondaryProxy))
        {
            secondaryProxy.Dispose();
        }

        if (RedisBroadcasterCache.TryRemove(agentId, out var broadcaster))
        {
            broadcaster.Dispose();
        }

        // The per-agent lock is kept: callers may still hold or wait on it, and later
        // creations for this agent must share the same instance.

        _logger.LogInformation("Stream proxy removed for agent {AgentId}", agentId);
    }

    public async Task<IEnumerable<string>> GetActiveAgentsAsync()
    {
        try
        {
            // Scans keys on the first endpoint only and strips the prefix, e.g.
            // stream-ffmpeg-primary:42 becomes 42.
            var endpoints = _connectionMultiplexer.GetEndPoints();
            var server = _connectionMultiplexer.GetServer(endpoints.First());
            var keys = server.Keys(pattern: PrimaryKeyPrefix + "*");

            return keys.Select(k => k.ToString().Replace(PrimaryKeyPrefix, "")).ToList();
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to get active agents from Redis");
            // The fallback lists only the agents this node holds proxies for, primary or
            // secondary.
            return PrimaryStreamProxyCache.Keys.Union(SecondaryStreamProxyCache.Keys);
        }
    }

    public int GetTotalSubscribersCount()
    {
        // Counts viewers of proxies held on this node only.
        var primaryCount = PrimaryStreamProxyCache.Values.Sum(proxy => proxy.Viewers);
        var secondaryCount = SecondaryStreamProxyCache.Values.Sum(proxy => proxy.Viewers);
        return primaryCount + secondaryCount;
    }

    public int GetActiveStreamsCount()
    {
        return PrimaryStreamProxyCache.Count + SecondaryStreamProxyCache.Count;
    }

    public bool CanCreateStream()
    {
        // The limit is per node: with MaxConcurrentStreams of 10, nine local proxies allow another
        // stream and ten do not.
        return GetActiveStreamsCount() < _options.MaxConcurrentStreams;
    }
}
