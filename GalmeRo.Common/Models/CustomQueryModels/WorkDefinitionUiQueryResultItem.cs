/*
 * Work definition row with a single StatusTime in place of start and end times, plus related agent
 * group ids and recent work items. It implements IRestrictedEntity and declares the work
 * definition permissions.
 */
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Attributes;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.CustomQueryModels;

[Permission(
	PermissionEnum.WorkDefinitionRead,
	PermissionEnum.WorkDefinitionCreate,
	PermissionEnum.WorkDefinitionUpdate,
	PermissionEnum.WorkItemDelete)]
public class WorkDefinitionUiQueryResultItem : IRestrictedEntity
{

	public long Id { get; set; }

	public string Name { get; set; }

	public string Description { get; set; }

	public long ProjectId { get; set; }

	public string ProjectName { get; set; }

	public long? QueueId { get; set; }

	public string QueueName { get; set; }

	public long? CurrentWorkItemId { get; set; }

	public WorkStatus? Status { get; set; }

	public DateTime? StatusTime { get; set; }

	public long? AccessGroupId { get; set; }

	public string AccessGroupName { get; set; }

	/// <summary>
	/// The collection expression yields an empty array, and Last10WorkItems also starts empty, so
	/// both are non-null unless explicitly set to null.
	/// </summary>
	public long[] RelatedAgentGroupIds { get; set; } = [];

	public IEnumerable<Last10WorkItemsByWorkDefinitionViewModel> Last10WorkItems { get; set; } = [];
}
