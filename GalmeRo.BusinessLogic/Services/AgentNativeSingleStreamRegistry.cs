/*
 * Keeps one native agent stream proxy per agent id in process memory, creating it on first request
 * and disposing it on removal. Every proxy is created as primary with no Redis broadcaster and is
 * handed GetTotalSubscribersCount, so it can read the viewer total across all cached proxies.
 * CanCreateStream compares the cache size with MaxConcurrentStreams, but GetOrCreateAsync does not
 * consult it.
 */
using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;
using GalmeRo.Common.AgentProxy;
using GalmeRo.Common.Configuration;
using GalmeRo.Common.Services.Abstractions;

namespace GalmeRo.BusinessLogic.Services;

/// <summary>
/// In-memory stream registry for native agent streams (single pod mode).
/// </summary>
public class AgentNativeSingleStreamRegistry : IStreamRegistry
{
    private readonly ConcurrentDictionary<string, NativeAgentStreamProxy> _streams = new();
    private readonly string _rtspBaseUrl;
    private readonly ILoggerFactory _loggerFactory;
    private readonly StreamingOptions _options;

    public AgentNativeSingleStreamRegistry(
        string rtspBaseUrl,
        ILoggerFactory loggerFactory,
        StreamingOptions? options = null)
    {
        _rtspBaseUrl = rtspBaseUrl;
        _loggerFactory = loggerFactory;
        _options = options ?? new StreamingOptions();
    }

    public Task<IAgentStreamProxy> GetOrCreateAsync(string agentId)
    {
        // Under concurrent calls for the same id the factory may run more than once, but only one
        // proxy is stored and returned to every caller.
        return Task.FromResult<IAgentStreamProxy>(_streams.GetOrAdd(agentId, id =>
        {
            var logger = _loggerFactory.CreateLogger<NativeAgentStreamProxy>();
            return new NativeAgentStreamProxy(
                id,
                _rtspBaseUrl,
                logger,
                _options,
                GetTotalSubscribersCount,
                redisBroadcaster: null, // No Redis broadcasting in single-pod mode
                isPrimaryNode: true    // Always primary in single-pod mode
            );
        }));
    }

    public Task RemoveAsync(string agentId)
    {
        // Unknown or already removed ids fall through as a no-op, so this path disposes a proxy at
        // most once.
        if (_streams.TryRemove(agentId, out var proxy))
        {
            proxy.Dispose();
            _loggerFactory.CreateLogger<AgentNativeSingleStreamRegistry>()
                .LogInformation("Stream proxy removed for agent {AgentId}", agentId);
        }
        return Task.CompletedTask;
    }

    public Task<IEnumerable<string>> GetActiveAgentsAsync()
    {
        return Task.FromResult<IEnumerable<string>>(_streams.Keys);
    }

    public int GetTotalSubscribersCount()
    {
        // Two cached proxies with 3 and 2 viewers give 5.
        return _streams.Values.Sum(proxy => proxy.Viewers);
    }

    public int GetActiveStreamsCount()
    {
        return _streams.Count;
    }

    public bool CanCreateStream()
    {
        // With MaxConcurrentStreams of 10 and 10 cached streams this returns false.
        return GetActiveStreamsCount() < _options.MaxConcurrentStreams;
    }
}
