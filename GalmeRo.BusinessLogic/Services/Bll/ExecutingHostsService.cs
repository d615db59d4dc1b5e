/*
 * Controls agents running on hosts. It checks whether a host still has room for another started
 * agent, lists the ids of connected hosts that are not awaiting reconnection, and starts or stops
 * agent sessions. Each start or stop sends the command through the host hub, writes an audit
 * record under the Hosts section, records the requested action on the agent and notifies listeners
 * that the action changed. The id-based overloads load the agent and host themselves and store the
 * action asynchronously. The overloads taking a database and an agent use the agent's loaded Host
 * and record the action on that database.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Common;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Abstractions.Services.Bll;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace GalmeRo.BusinessLogic.Services.Bll
{
    public class ExecutingHostsService : IExecutingHostsService
    {
        private readonly IMasterDatabaseFactory _databaseFactory;
        private readonly IAgentsService _agentsService;
        private readonly IAgentConnectionsService _agentConnectionsService;
        private readonly IAgentNotificationsService _agentNotificationsService;
        private readonly IAgentHubService _agentHubService;
        private readonly IHostHubService _hostHubService;
        private readonly IAuditService _auditService;

        public ExecutingHostsService(IMasterDatabaseFactory databaseFactory,
            IAgentsService agentsService, IAgentConnectionsService agentConnectionsService,
            IAgentNotificationsService agentNotificationsService,
            IAgentHubService agentHubService, IHostHubService hostHubService, IAuditService auditService)
        {
            _databaseFactory = databaseFactory;
            _agentsService = agentsService;
            _agentConnectionsService = agentConnectionsService;
            _agentNotificationsService = agentNotificationsService;
            _agentHubService = agentHubService;
            _hostHubService = hostHubService;
            _auditService = auditService;
        }

        public async Task<bool> CanStartAgentByHostBool(long hostId, string agentClientId = "")
        {
            var host = await _databaseFactory.GetByIdAsync<Host>(hostId);
            // An unknown host id gives false rather than an exception.
            if (host == null)
            {
                return false;
            }

            // An AgentsLimit of zero is treated as no limit, so any number of agents may be
            // started.
            if (host.AgentsLimit == 0)
            {
                return true;
            }

            // Only this host's agents whose State is neither None nor Failed count as started and
            // occupy a slot.
            var startedAgents = await _databaseFactory.QuerySingleAsync<Agent, int>(
                async (agents) => await agents
                    .Where(x => x.HostId == hostId &&
                                x.State != AgentState.None &&
                                x.State != AgentState.Failed)
                    .CountAsync());

            // Another agent fits only while the count stays below the limit. With AgentsLimit 3
            // and 2 started agents, 3 > 2 gives true; with 3 started it gives false.
            return host.AgentsLimit > startedAgents;
        }

        /// <summary>
        /// Vraci seznam hostu, ktere nejsou reconnecting.
        /// </summary>
        public async Task<List<long>> AvailableHosts(IMasterDataBase db)
        {
            // Runs as the system master user, leaves out hosts flagged IsAwaitingReconnection and
            // returns only their HostId values.
            return await _databaseFactory.QueryAsync<ConnectedHost, List<long>>(async hosts =>
                await hosts
                    .Where(x => !x.IsAwaitingReconnection)
                    .Select(p => p.HostId)
                    .ToListAsync(), customUser: SystemMasterUser.Create());
        }

        /// <summary>
        /// Starts agent session.
        /// </summary>
        public async Task StartAgentSessionAsync(long agentId)
        {                        
            var agent = await _agentsService.GetAgentByIdAsync(agentId, false);
            // A missing agent and an agent without a HostId both end in KeyNotFoundException.
            if (agent is null || !agent.HostId.HasValue)
            {
                throw new KeyNotFoundException();
            }

            var host = await GetHostById(agent.HostId.Value);

            if (host == null)
            {
                throw new KeyNotFoundException();
            }

            // The hub addresses the host by its id as a string and the agent by its Key. The
            // command is sent first, so the audit record and the Start action are written only if
            // sending did not throw.
            await _hostHubService.StartAgentAsync(host.Id.ToString(), agent.Key);
     
            await _auditService.AddAuditRecord(host.Name, LoggableAction.AgentStarting,
                              actionSection: Sections.Hosts, comment: $"Agent: { agent.Name}");
            
            await _agentConnectionsService.SetAgentActionAsync(agent, AgentAction.Start);
            // The notification follows SetAgentActionAsync, so it goes out after Start has been
            // set on the agent.
            await _agentNotificationsService.NotifyAgentsActionChangedAsync(agent);
        }

        public async Task StartAgentSessionAsync(IMasterDataBase db, Agent agent)
        {
            // The agent must arrive with its Host navigation loaded, because Host.Name is used for
            // the audit record.
            if (agent is null || agent.Host is null)
            {
                throw new KeyNotFoundException();
            }

            await _hostHubService.StartAgentAsync(agent.HostId.ToString(), agent.Key);
            await _auditService.AddAuditRecord(agent.Host.Name, LoggableAction.AgentStarting, actionSection: Sections.Hosts, comment: $"Agent: {agent.Name}");
            // SetAgentAction works synchronously on the caller's db, and nothing in this method
            // saves that database.
            _agentConnectionsService.SetAgentAction(db, agent, AgentAction.Start);
            await _agentNotificationsService.NotifyAgentsActionChangedAsync(agent);
        }
        
        /// <summary>
        /// Stops agent session.
        /// </summary>
        public async Task StopAgentSessionAsync(long agentId)
        {
            var agent = await _agentsService.GetAgentByIdAsync(agentId, false);
            if (agent is null || !agent.HostId.HasValue)
            {
                throw new KeyNotFoundException();
            }

            var host = await GetHostById(agent.HostId.Value);
            if (host == null)
            {
                throw new KeyNotFoundException();
            }

            // Unlike the start path, Stop is recorded on the agent before the hub command is sent,
            // so the action is stored even if StopAgentAsync then throws.
            await _agentConnectionsService.SetAgentActionAsync(agent, AgentAction.Stop);

            await _hostHubService.StopAgentAsync(host.Id.ToString(), agent.Key);

            await _auditService.AddAuditRecord(host.Name, LoggableAction.AgentStoping,
                              actionSection: Sections.Hosts, comment: $"Agent: { agent.Name}");

            await _agentNotificationsService.NotifyAgentsActionChangedAsync(agent);
        }

        public async Task StopAgentSessionAsync(IMasterDataBase db, Agent agent)
        {
            // Only the Host navigation is checked here, so the agent itself must not be null.
            if (agent.Host is null)
            {
                throw new KeyNotFoundException();
            }

            await _hostHubService.StopAgentAsync(agent.HostId.ToString(), agent.Key);
            await _auditService.AddAuditRecord(agent.Host.Name, LoggableAction.AgentStoping, actionSection: Sections.Hosts, comment: $"Agent: {agent.Name}");
            // The Stop action is staged on the caller's db and not saved by this method.
            _agentConnectionsService.SetAgentAction(db, agent, AgentAction.Stop);
            await _agentNotificationsService.NotifyAgentsActionChangedAsync(agent);
        }


        /// <summary>
        /// Returns null for an unknown id; both callers turn that into KeyNotFoundException.
        /// </summary>
        private async Task<Host?> GetHostById(long id)
        {
            return await _databaseFactory.GetByIdAsync<Host>(id);
        }
    }
}
