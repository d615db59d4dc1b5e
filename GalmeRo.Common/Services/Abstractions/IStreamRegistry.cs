/*
 * Keeps agent stream proxies keyed by string agent id, with counts of active streams and
 * subscribers; CanCreateStream answers synchronously.
 */
using GalmeRo.Common.AgentProxy;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalmeRo.Common.Services.Abstractions;

public interface IStreamRegistry
{
    Task<IAgentStreamProxy> GetOrCreateAsync(string agentId);
    Task RemoveAsync(string agentId);
    Task<IEnumerable<string>> GetActiveAgentsAsync();
    int GetTotalSubscribersCount();
    int GetActiveStreamsCount();
    bool CanCreateStream();
}
