/*
 * Work queue entity grouping work definitions and their work items. It links to robot licenses
 * through the WorkQueueRobotLicense join row and carries access group and audit fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Attributes;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// Очередь работ на выполнения
/// </summary>
[Permission(
    PermissionEnum.WorkQueueRead,
    PermissionEnum.WorkQueueCreate,
    PermissionEnum.WorkQueueUpdate,
    PermissionEnum.WorkQueueDelete)]
public class WorkQueue : IEntity, IRestrictedEntity, ILookupEntityNew, IAuditableEntity
{

    [Key]
    public long Id { get; set; }

    [Required]
    [MaxLength(100)]
    [Display(Name = "Name")]
    public string Name { get; set; }

    [Display(Name = "Description")]
    public string Description { get; set; }

    [Display(Name = "Type")]
    public WorkQueueType Type { get; set; }

    /// <summary>
    /// Works holds the WorkItems queued here. Both lists are null until assigned or loaded, as no
    /// constructor sets them.
    /// </summary>
    public List<WorkDefinition> WorkDefinitions { get; set; }

    public List<WorkItem> Works { get; set; }
    public List<WorkQueueRobotLicense> WorkQueueRobotLicenses { get; set; }

    #region System properties
    public long? AccessGroupId { get; set; }
    public AccessGroup AccessGroup { get; set; }

    public DateTime CreatedOn { get; set; }

    public string CreatedBy { get; set; }

    public DateTime? ModifiedOn { get; set; }

    public string ModifiedBy { get; set; }
    #endregion
}

/// <summary>
/// Explicit join entity: each row pairs one WorkQueue with one RobotLicense by their ids, giving a
/// many-to-many link.
/// </summary>
public class WorkQueueRobotLicense : IEntity
{
    [Key]
    public long Id { get; set; }

    public long WorkQueueId { get; set; }

    public WorkQueue WorkQueue { get; set; }

    public long RobotLicenseId { get; set; }

    public RobotLicense RobotLicense { get; set; }
}
