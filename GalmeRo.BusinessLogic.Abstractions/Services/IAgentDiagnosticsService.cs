/*
 * Agent diagnostics: a screen image as raw bytes, diagnostic text that takes process and log
 * counts, a check-status capability test, and a StateModel query.
 */
using GalmeRo.Common.Models.Entities;
using EVVIVIO.RPA.Contracts.SignalR.Model;
using System.Diagnostics.CodeAnalysis;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

public interface IAgentDiagnosticsService
{
    Task<byte[]> RequestAgentScreen(long agentId);
    Task<string> RequestAgentDiagnosticData(long agentId, int processCount, int logCount);
    bool IsAgentSupportsCheckStatus(Agent agent);
    Task<StateModel> GetAgentStateAsync([NotNull] Agent agent);
}
