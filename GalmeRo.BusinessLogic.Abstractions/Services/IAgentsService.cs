/*
 * Agent lookups: by id with an optional detailed load, by credential name or key together with a
 * host id, all available agents, and a list filtered by state, action and a minimum action change
 * time.
 */
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

public interface IAgentsService
{
    Task<Agent> GetAgentByIdAsync(long id, bool detailed = false);
    Task<Agent> GetAgentByCredentialNameAndHostIdAsync(string credName, long hostId);
    Task<Agent> GetAgentByKeyAndHostIdAsync(long hostId, Guid key);
    Task<Agent[]> GetAvailableAgentsAsync();
    Task<List<Agent>> GetListAsync(AgentState state, AgentAction action, DateTime minActionChangeTime);
}
