using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalmeRo.BusinessLogic.Abstractions.Models.HostAgents;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    /// <summary>
    /// Agent information for a given host, including agents that are no longer connected.
    /// </summary>
    public interface IHostAgentsService
    {
        /// <summary>
        /// Gets information about host agent.
        /// </summary>
        /// <param name="hostId">Host ID.</param>
        /// <param name="agentKey">Agent key.</param>
        /// <returns>Information about host agent.</returns>
        Task<AgentInfoModel> GetAgentInfoAsync(long hostId, Guid agentKey);
        
        /// <summary>
        /// Returns info models, while GetDisconnectedAgentsByHostAsync returns the agent entities
        /// themselves.
        /// </summary>
        Task<IEnumerable<AgentInfoModel>> GetDisconnectedAgentsInfoAsync(long hostId);
        Task<List<Agent>> GetDisconnectedAgentsByHostAsync(long id);
    }
}
