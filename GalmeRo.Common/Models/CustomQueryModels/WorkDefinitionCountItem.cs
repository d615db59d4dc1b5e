/*
 * Work definition result row, plus its agent entry type and a sealed count variant. The row
 * flattens the project, queue counts, status times and access group, and implements
 * IRestrictedEntity under the work definition permission set. WorkDefinitionCountQueryResultItem
 * adds no members, so it has exactly the base shape, and it declares the same four permissions
 * again.
 */
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Attributes;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.CustomQueryModels;

[Permission(
	PermissionEnum.WorkDefinitionRead,
	PermissionEnum.WorkDefinitionCreate,
	PermissionEnum.WorkDefinitionUpdate,
	PermissionEnum.WorkItemDelete)]
public class WorkDefinitionQueryResultItem : IRestrictedEntity
{
    public long Id { get; set; }

	public string Name { get; set; }

	public string Description { get; set; }

    public long? CurrentWorkItemId { get; set; }

    public long? AccessGroupId { get; set; }

    public string AccessGroupName { get; set; }

	public WorkStatus? Status { get; set; }

	public DateTime? StartTime { get; set; }

	public DateTime? EndTime { get; set; }

	public long ProjectId { get; set; }

    public string ProjectName { get; set; }

    public string ProjectUsedVersion { get; set; }

    public long? QueueId { get; set; }

    public string QueueName { get; set; }

    public int? QueueNewCount { get; set; }

    public int? QueueProcessingCount { get; set; }

    /// <summary>
    /// Empty by default, whereas WorkDefinitionAgentGroupIds below has no default and stays null
    /// until assigned.
    /// </summary>
    public List<WorkDefinitionCustomQueryAgentItem> Agents { get; set; } = new();

    public long[] WorkDefinitionAgentGroupIds { get; set; }

    public DateTime CreatedOn { get; set; }

    public DateTime? ModifiedOn { get; set; }
}

/// <summary>
/// Agent entry that also carries its WorkDefinitionId, so entries for several definitions can be
/// told apart within one list.
/// </summary>
public class WorkDefinitionCustomQueryAgentItem
{
    public long? WorkDefinitionId { get; set; }
    public long? Id { get; set; }

    public string Name { get; set; }

    public AgentAction? Action { get; set; }

    public string Version { get; set; }

    public bool IsConnected { get; set; }

    public string HostName { get; set; }

    public int ConnectedAgentsCount { get; set; }

    public int AgentsLimit { get; set; }
}

[Permission(
	PermissionEnum.WorkDefinitionRead,
	PermissionEnum.WorkDefinitionCreate,
	PermissionEnum.WorkDefinitionUpdate,
	PermissionEnum.WorkItemDelete)]
public sealed class WorkDefinitionCountQueryResultItem : WorkDefinitionQueryResultItem;
