/*
 * Task result row with its project, queue counts and agents, using int ids throughout. Unlike the
 * work definition rows, it has no Permission attribute and does not implement IRestrictedEntity.
 */
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.Models.CustomQueryModels;

public sealed class TaskCustomQueryResultItem
{
    public int Id { get; set; }

	public string Name { get; set; }

	public string Description { get; set; }

    public int? ActualTaskHistoryId { get; set; }

    public long? AccessGroupId { get; set; }

    public string AccessGroupName { get; set; }

    public WorkStatus? Status { get; set; }

    public DateTime? StartTime { get; set; }

    public DateTime? EndTime { get; set; }

    public int ProjectId { get; set; }

    public string ProjectName { get; set; }

    public string ProjectUsedVersion { get; set; }

    public int? QueueId { get; set; }

    public string QueueName { get; set; }

    public int? QueueNewCount { get; set; }

    public int? QueueProcessingCount { get; set; }

    /// <summary>
    /// Initialized empty, so Agents can be enumerated without being assigned first.
    /// </summary>
    public List<TaskCustomQueryAgentItem> Agents { get; set; } = new();
}


/// <summary>
/// Agent entry for one task; ConnectedAgentsCount and AgentsLimit are stored on each entry rather
/// than on the task.
/// </summary>
public class TaskCustomQueryAgentItem
{
    public int? Id { get; set; }

    public string Name { get; set; }

    public AgentAction? Action { get; set; }

    public string Version { get; set; }

    public bool IsConnected { get; set; }

    public string HostName { get; set; }

    public int ConnectedAgentsCount { get; set; }
	public int AgentsLimit { get; set; }
}
