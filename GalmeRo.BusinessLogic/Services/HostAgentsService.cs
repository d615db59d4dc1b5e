/*
 * Reads a host's agents with their Detailed records and turns them into AgentInfoModel values. The
 * stored password is decrypted only for agents flagged WithCredential.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Models.HostAgents;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Services.Abstractions;

namespace GalmeRo.BusinessLogic.Services
{
    public class HostAgentsService : IHostAgentsService
    {
        private readonly IMasterDatabaseFactory _databaseFactory;
        private readonly IAgentsService _agentsService;
        private readonly IEncryptionService _encryptionService;

        public HostAgentsService(IMasterDatabaseFactory databaseFactory, IAgentsService agentsService,
            IEncryptionService encryptionService)
        {
            _databaseFactory = databaseFactory;
            _agentsService = agentsService;
            _encryptionService = encryptionService;
        }

        public async Task<AgentInfoModel> GetAgentInfoAsync(long hostId, System.Guid agentKey)
        {
            var agent = await _agentsService.GetAgentByKeyAndHostIdAsync(hostId, agentKey);
            var agentInfo = new AgentInfoModel();
            // Without credentials an empty model is returned. Even with them, only Login and
            // Password are filled, never Key.
            if (!agent.Detailed.WithCredential)
            {
                return agentInfo;
            }
            agentInfo.Login = agent.Detailed.Login;
            agentInfo.Password = await _encryptionService.DecryptValue(agent.Detailed.Password);
            return agentInfo;
        }
        
        public async Task<IEnumerable<AgentInfoModel>> GetDisconnectedAgentsInfoAsync(long hostId)
        {
            var agents = await GetDisconnectedAgentsByHostAsync(hostId);
            var agentsInfo = new List<AgentInfoModel>();
            foreach (var agent in agents)
            {
                // Login and Password start as empty strings, so agents without credentials come
                // back with empty values rather than nulls.
                var agentInfo = new AgentInfoModel
                {
                    Key = agent.Key, 
                    Login = string.Empty,
                    Password = string.Empty
                };
                if (agent.Detailed.WithCredential)
                {
                    agentInfo.Login = agent.Detailed.Login;
                    // Passwords are decrypted one agent at a time, each awaited before the next
                    // agent is handled.
                    agentInfo.Password = await _encryptionService.DecryptValue(agent.Detailed.Password);
                }
                agentsInfo.Add(agentInfo);

            }
            return agentsInfo;
        }
        
        public async Task<List<Agent>> GetDisconnectedAgentsByHostAsync(long hostId)
        {
            // Selects every agent whose HostId matches, with no filter on connection state.
            // Detailed is included because both methods above read WithCredential, Login and
            // Password from it.
            return await _databaseFactory.QueryAsync<Agent, List<Agent>>(FindHostAgents, QueryInclude<Agent>.Define(agent => agent.Include(a => a.Detailed)));

            Task<List<Agent>> FindHostAgents(IQueryable<Agent> q)
            {
                return q.Where(agent => agent.HostId == hostId).ToListAsync();
            }
        }
    }
}
