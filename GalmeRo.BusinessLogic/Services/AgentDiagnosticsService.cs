/*
 * Fetches live data from agents through the hub service. A short in-memory cache means repeated
 * requests within one second reuse a single hub round trip. Screenshots and diagnostic text use
 * separate caches keyed per agent. State queries and the version check go straight through without
 * caching.
 */
using System.Diagnostics.CodeAnalysis;
using EVVIVIO.RPA.Contracts.SignalR.Model;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Abstractions.Cache;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Constants;

namespace GalmeRo.BusinessLogic.Services;

public class AgentDiagnosticsService: IAgentDiagnosticsService
{
    private readonly IAgentHubService _agentHubService;
    private readonly IMemoryCacheService<string> _memoryDiagnosticDataCacheService;
    private readonly IMemoryCacheService<byte[]> _memoryScreenCacheService;

    public AgentDiagnosticsService(IAgentHubService agentHubService, IMemoryCacheService<string> memoryDiagnosticDataCacheService, IMemoryCacheService<byte[]> memoryScreenCacheService)
    {
        _agentHubService = agentHubService;
        _memoryDiagnosticDataCacheService = memoryDiagnosticDataCacheService;
        _memoryScreenCacheService = memoryScreenCacheService;
    }
    
    public async Task<byte[]?> RequestAgentScreen(long agentId)
    {
        // The key holds only the agent id, so every screenshot request for that agent within the
        // one-second window shares one result.
        return await _memoryScreenCacheService.GetCacheOrAddNewAsync(
            $"agent_{agentId}_screenshot",
            async () => await _agentHubService.RequestScreenAsync(agentId),
            TimeSpan.FromSeconds(1), false);
    }

    public async Task<string?> RequestAgentDiagnosticData(long agentId, int processCount, int logCount)
    {
        // Process and log counts are part of the key. For example, agent 5 asked for 10 processes
        // and 20 logs is cached apart from the same agent asked for 10 and 50.
        return await _memoryDiagnosticDataCacheService.GetCacheOrAddNewAsync(
            $"agent_{agentId}_diagnostic_data_processCount_{processCount}_logCount{logCount}",
            async () => await _agentHubService.RequestDiagnosticDataAsync(agentId, processCount, logCount),
            TimeSpan.FromSeconds(1), false);
    }

    /// <summary>
    /// Returns false for a null agent. Otherwise it checks the agent's reported client version
    /// against the ConnectionStatus requirement.
    /// </summary>
    public bool IsAgentSupportsCheckStatus(Agent? agent) => agent is not null && VersionExtensions.CheckVersion(VersionRequirements.ConnectionStatus, agent.ClientVersion);

    public async Task<StateModel?> GetAgentStateAsync([NotNull]Agent agent) => await _agentHubService.GetStateAsync(agent.Id);

}
