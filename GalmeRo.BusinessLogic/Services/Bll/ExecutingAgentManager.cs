/*
 * Picks an agent to run a work item and returns it with a start status that explains any failure.
 * Group ids are first filtered by access group, and then the agents of those groups are loaded.
 * Work that needs no session takes any free connected agent. Session work first prefers an idle
 * connected agent, then starts a session on a stopped agent whose host allows it, and finally
 * stops a used session to free room. Every selection step consults the agent locker, so locked
 * agents are skipped.
 */
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.Models.Agent;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Abstractions.Services.Bll;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Services.Bll
{
    public class ExecutingAgentManager : IExecutingAgentManager
    {
        
        private readonly IExecutingAgentGroupsService _agentGroupsService;
        private readonly IExecutingAgentsService _executingAgentsService;
        private readonly IExecutingHostsService _executingHostsService;
        private readonly IAgentLocker _agentLocker;
        private readonly ILogger<ExecutingAgentManager> _logger;

        public ExecutingAgentManager(
            IExecutingAgentGroupsService agentGroupsService, 
            IExecutingAgentsService executingAgentsService, 
            IExecutingHostsService executingHostsService, 
            IAgentLocker agentLocker, 
            ILogger<ExecutingAgentManager> logger)
        {
            _agentGroupsService = agentGroupsService;
            _executingAgentsService = executingAgentsService;
            _executingHostsService = executingHostsService;
            _agentLocker = agentLocker;
            _logger = logger;
        }
        
        /// <summary>
        /// db is used only on the session path, because the group and agent lookups go through
        /// their own services.
        /// </summary>
        public async Task<ExecutingAgentModel> GetFreeAgentAsync(IMasterDataBase db, WorkDefinition workDefinition)
        {
            var agentGroupsIds = await _agentGroupsService.GetAsync(workDefinition.AccessGroupId, workDefinition.AgentGroupIds);
            // A null or an empty list both mean no group is accessible, so no agent lookup is
            // made.
            if (agentGroupsIds == null || agentGroupsIds.Count == 0)
            {
                //agents not exist
                return new(null, WorkItemStartStatus.AgentGroupsNotFound);
            }
            var agents = await _executingAgentsService.GetAgentAsync(agentGroupsIds);
            
            // Without a session, any connected state counts unless it is also busy. The list is
            // ordered by ActionChangeTime, so Find returns the earliest-changed match.
            if(!workDefinition.CreateSession)
            {
                //if session not need, we can use every connected agent
                var result = agents.Find
                (p => AgentStates.ConnectedStates.Contains(p.State) &&
                      !AgentStates.BusyStates.Contains(p.State) && !_agentLocker.CheckLock(p) &&
                      p.CurrentWorkItemId == null);
                
                return result == null ? 
                    new ExecutingAgentModel(null, WorkItemStartStatus.FreeConnectedAgentsNotFound) : 
                    new ExecutingAgentModel(result, WorkItemStartStatus.Success);
            }
            
            //else return active session
            //else return agent need start session
            return await GetAgentWithClearSessionAsync(db, agents, agentGroupsIds);
        }
        
        public async Task<Agent?> GetReservedAgentAsync(IMasterDataBase db, long agentId)
        {
            return await _executingAgentsService.GetAsync(db, agentId);
        }
        
        /// <summary>
        /// Checks only that a group link exists for the accessible groups, whatever the agents'
        /// states or locks.
        /// </summary>
        public async Task<bool> AnyAgentsExistAsync(WorkDefinition workDefinition)
        {
            var agentGroupsIds = await _agentGroupsService.GetAsync(workDefinition.AccessGroupId, workDefinition.AgentGroupIds);
            if(agentGroupsIds == null || !agentGroupsIds.Any())
                return false;
            
            return await _executingAgentsService.AnyAgentExistAsync(agentGroupsIds);
        }

        /// <summary>
        /// Tries three steps in order and stops at the first one that yields a result. Only the
        /// second and third steps touch db, through the host service.
        /// </summary>
        private async Task<ExecutingAgentModel> GetAgentWithClearSessionAsync(
            IMasterDataBase db, 
            IEnumerable<Agent> agents, 
            IEnumerable<long> agentGroupsIds)
        {
            //- на хосте есть свободный агент с активной сессией, то старт 
            var agent = agents.FirstOrDefault(p => p is
            {
                // The state must be exactly Connected, which is stricter than the ConnectedStates
                // set used for sessionless work, and the session must be unused.
                State: AgentState.Connected, 
                UsedSession: false,
                CurrentWorkItemId: null
            } && !_agentLocker.CheckLock(p));
            
            if (agent != null)
                return new  ExecutingAgentModel(agent, WorkItemStartStatus.Success);

            // Candidates for starting are limited to agents on hosts that the host service reports
            // as available.
            var availableHostsIds = await _executingHostsService.AvailableHosts(db);
            var agentsForStart = await _executingAgentsService
                .GetAgentsForStartAsync(db, agentGroupsIds, availableHostsIds);

            // With no candidates, neither starting nor stopping is possible, so the search ends
            // here.
            if (!agentsForStart.Any())
                return new ExecutingAgentModel(null, WorkItemStartStatus.AgentsForStartNotFound);

            // first try only NOT LOCKED
            foreach (var item in agentsForStart
                         .Where(p => !AgentStates.ConnectedStates.Contains(p.State)
                                     && !_agentLocker.CheckLock(p)))
            {
                // Each unlocked, not-connected candidate is tried in ActionChangeTime order. If a
                // host refuses, the loop moves on to the next agent.
                if (await _executingHostsService.CanStartAgentByHostBool(item.HostId.Value, item.ClientId))
                {
                    await _executingHostsService.StartAgentSessionAsync(db, item);
                    return new  ExecutingAgentModel(item, WorkItemStartStatus.Success);
                }
            }
            
            //- на хосте есть свободный агент без активной сессии, и можно поднять новую сессию на хосте, то поднять сессию и назначить
            //- на хосте есть свободный агент без активной сессии, но поднять новую сессию на хосте нельзя, то завершить сессию, назначить агенту Disconnecting
            
            var executingHostModel = agentsForStart.Find(p => p.State == AgentState.Connected && p.UsedSession
                                                                                         && !_agentLocker.CheckLock(p));
            if (executingHostModel != null)
            {
                // Stopping a used session frees room but assigns no agent, so the status tells the
                // caller that no agent was given this time.
                await _executingHostsService.StopAgentSessionAsync(db, executingHostModel);
                return new  ExecutingAgentModel(null, WorkItemStartStatus.AgentStoppedForNewSession);
            }
            
            // Reached when no candidate could be started and none holds an unlocked, used session
            // in the Connected state.
            return new  ExecutingAgentModel(null, WorkItemStartStatus.AllAgentsAreBusy);
        }
        
    }
}
