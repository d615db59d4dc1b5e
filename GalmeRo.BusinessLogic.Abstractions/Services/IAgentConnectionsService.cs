/*
 * Agent connection lifecycle: connecting by hub client identifier, resetting, disconnecting one or
 * all agents, listing connected agents, and setting an agent's action, client version and client
 * info.
 */
using GalmeRo.BusinessLogic.Abstractions.Models.AgentConnection;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

public interface IAgentConnectionsService
{
    Task<ConnectionState> ConnectAsync(HubClientIdentifier agentId);
    /// <summary>
    /// isFailed defaults to false when omitted.
    /// </summary>
    Task ResetAgentAsync(Agent agent, bool isFailed = false);
    Task DisconnectAgent(Agent agent);
    Task DisconnectAllAgentsAsync();
    Task<List<Agent>> GetConnectedAgentsAsync();
    Task SetAgentActionAsync(Agent agent, AgentAction action);
    /// <summary>
    /// Synchronous counterpart of SetAgentActionAsync that works on the IMasterDataBase the caller
    /// passes in.
    /// </summary>
    void SetAgentAction(IMasterDataBase db, Agent agent, AgentAction action);
    Task SetClientVersionAsync(Agent agent, string version);
    Task SetClientInfoAsync(Agent agent, string info);
}
