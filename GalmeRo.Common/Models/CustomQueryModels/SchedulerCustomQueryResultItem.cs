/*
 * Scheduler result row that holds both the access group id and the group object. It also carries
 * the schedule definition and the names of the linked work definition and workflow schema, and
 * declares the scheduler permissions.
 */
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Attributes;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.CustomQueryModels;

[Permission(
	PermissionEnum.SchedulerRead,
	PermissionEnum.SchedulerCreate,
	PermissionEnum.SchedulerUpdate,
	PermissionEnum.SchedulerDelete)]
public sealed class SchedulerCustomQueryResultItem : IRestrictedEntity
{
    public long Id { get; set; }

    public int AuthorTimeZoneOffset { get; set; }

    public bool IsActive { get; set; }

    public string JobId { get; set; }

    public long? AccessGroupId { get; set; }

    public long? WorkDefinitionId { get; set; }

    public string WorkDefinitionName { get; set; }

    public long? WorkflowSchemaId { get; set; }

    public string WorkflowSchemaName { get; set; }
    
    public ScheduleDefinition ScheduleDefinition { get; set; }
    
    public AccessGroup AccessGroup { get; set; }

    /// <summary>
    /// Nullable, so the row can hold null when no next run time is set instead of using a sentinel
    /// date.
    /// </summary>
    public DateTime? NextExecutionTime { get; set; }

    public DateTime CreatedOn { get; set; }

    public DateTime? ModifiedOn { get; set; }
}
