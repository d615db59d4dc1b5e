using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Attributes;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// Starts a work definition or a workflow schema (one of the two ids is set) by a schedule
/// definition. AuthorTimeZoneOffset is the author's UTC offset in hours.
/// </summary>
[Permission(
    PermissionEnum.SchedulerRead,
    PermissionEnum.SchedulerCreate,
    PermissionEnum.SchedulerUpdate,
    PermissionEnum.SchedulerDelete)]
public class Scheduler : IEntity, IRestrictedEntity, IAuditableEntity
{
    [Key]
    public long Id { get; set; }

    public bool IsActive { get; set; }

    public string? JobId { get; set; }

    public int AuthorTimeZoneOffset { get; set; }

    public long ScheduleDefinitionId { get; set; }
    public ScheduleDefinition ScheduleDefinition { get; set; }

    public long? WorkDefinitionId { get; set; }
    public WorkDefinition? WorkDefinition { get; set; }

    public long? WorkflowSchemaId { get; set; }

    public long? AccessGroupId { get; set; }
    public AccessGroup? AccessGroup { get; set; }

    public DateTime CreatedOn { get; set; }
    public string? CreatedBy { get; set; }
    public DateTime? ModifiedOn { get; set; }
    public string? ModifiedBy { get; set; }
}
