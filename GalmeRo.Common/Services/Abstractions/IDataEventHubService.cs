/*
 * Pushes change notifications about agents, hosts, workflows, queues, work and schedules, mostly
 * keyed by numeric ids.
 */
using GalmeRo.Common.Models.Enums;
using System;
using System.Threading.Tasks;

namespace GalmeRo.Common.Services.Abstractions;

public interface IDataEventHubService
{
    Task AgentStatusUpdateAsync(long agentId, string agentName, bool agentIsConnected, string clientVersion);

    Task AgentActionUpdateAsync(long agentId, string agentAction);

    /// <summary>
    /// agentsLimit is nullable, so a host may have no limit to report.
    /// </summary>
    Task UpdateHostAgentTitle(long agentId, string hostName, int connectedAgentsCount, int? agentsLimit);

    Task HostStatusUpdateAsync(string hostName, long hostId, bool hostIsConnected, string hostVersion);

    Task HighlightExecutingBlockAsync(long processId, string blockId);

    /// <summary>
    /// endTime is nullable, so a finish can be reported without a time.
    /// </summary>
    Task FinishWorkflowExecutingAsync(long workflowSchemaId, string status, DateTime? endTime);

    Task ProcessHistoryUpdateAsync(long processId);

    Task DataQueuesUpdateAsync(long queueItemId);

    Task WorkItemUpdateAsync(long workDefinitionId);

    /// <summary>
    /// Takes the work item id before the work definition id; swapping them still compiles, since
    /// both are long.
    /// </summary>
    Task WorkDefinitionStatusUpdateAsync(long workItemId, long workDefinitionId, WorkStatus workStatus, DateTime statusTime);

    Task WorkQueuesUpdateAsync();

    Task WorkQueuesStatusUpdateAsync(long taskId, int newCount, int processingCount);

    Task SchedulerUpdateAsync(long schedulerId);

    Task AgentWaitingReconnectionAsync(long agentId);
}
