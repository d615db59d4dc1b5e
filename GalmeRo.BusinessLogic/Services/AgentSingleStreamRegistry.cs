/*
 * Keeps one stream proxy per agent id in a thread-safe map, creating it on first request and
 * disposing it when it is removed. Each proxy gets the shared RTSP base URL, the streaming options
 * and a callback to the registry-wide viewer total, so any proxy can read the load across all
 * agents. The stream limit compares the number of stored proxies with the configured maximum.
 */
using Microsoft.Extensions.Logging;
using GalmeRo.Common.Configuration;
using GalmeRo.Common.AgentProxy;
using GalmeRo.Common.Services.Abstractions;
using System.Collections.Concurrent;

namespace GalmeRo.BusinessLogic.Services;

/// <summary>
/// Реализация реестра одиночных потоков для агентов.
/// Каждый агент имеет собственный RTSP-поток.
/// </summary>
public class AgentSingleStreamRegistry : IStreamRegistry
{
    private readonly ConcurrentDictionary<string, AgentStreamProxy> _streams = new();
    private readonly string _rtspBaseUrl;
    private readonly ILoggerFactory _loggerFactory;
    private readonly StreamingOptions _options;

    public AgentSingleStreamRegistry(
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
        // If two first calls for the same id race, the factory may run more than once, but only
        // one proxy is stored and every caller gets that one.
        var proxy = _streams.GetOrAdd(agentId, id =>
        {
            var logger = _loggerFactory.CreateLogger<AgentStreamProxy>();
            return new AgentStreamProxy(
                id,
                _rtspBaseUrl,
                logger,
                _options,
                GetTotalSubscribersCount);
        });
        return Task.FromResult((IAgentStreamProxy)proxy);
    }

    public Task RemoveAsync(string agentId)
    {
        // An unknown id does nothing; a removed proxy is disposed, so a later call for the same id
        // builds a fresh one.
        if (_streams.TryRemove(agentId, out var proxy))
        {
            proxy.Dispose();
        }
        return Task.CompletedTask;
    }

    public Task<IEnumerable<string>> GetActiveAgentsAsync() => Task.FromResult(_streams.Keys.AsEnumerable());

    public int GetTotalSubscribersCount() => _streams.Values.Sum(proxy => proxy.Viewers);

    public int GetActiveStreamsCount() => _streams.Count;

    /// <summary>
    /// Проверка возможности создания нового потока
    /// </summary>
    public bool CanCreateStream() => GetActiveStreamsCount() < _options.MaxConcurrentStreams;
}
