/*
 * Work definition entity tying a project, a work queue and an access group together with run
 * options, per-definition parameter overrides, its work items and its schedulers. It supports soft
 * deletion through IsDeleted and DeletedAt. The file also holds a row shape, keyed by AgentId,
 * that lists agents with their host and agent limit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Attributes;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.Interfaces;
using GalmeRo.Workflows.Contracts.Models.Enums;
using Microsoft.EntityFrameworkCore;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// Names the read, create, update and delete permissions for work definitions and adds a non-unique
/// database index on Name.
/// </summary>
[Permission(
    PermissionEnum.WorkDefinitionRead,
    PermissionEnum.WorkDefinitionCreate,
    PermissionEnum.WorkDefinitionUpdate,
    PermissionEnum.WorkDefinitionDelete)]
[Index(nameof(Name))]
public class WorkDefinition : IEntity, ILookupEntityNew, IRestrictedEntity, ISoftDelete
{
    [Key]
    public long Id { get; set; }

    [Required]
    [MaxLength(100)]
    public string Name { get; set; }

    public string Description { get; set; }

    public long ProjectId { get; set; }
    public RpaProject Project { get; set; }
    public StatusLog LoggingMode { get; set; }

    /// <summary>
    /// May be null, leaving the project version unset.
    /// </summary>
    public long? UsedProjectVersionId { get; set; }

    public bool IsRepeatable { get; set; }

    public long WorkQueueId { get; set; }
    public WorkQueue WorkQueue { get; set; }

    public int? WorkQueueMaxUnhandledElements { get; set; }
    public int? WorkQueueStartTimeout { get; set; }
    public int? ExecutionTimeout { get; set; }

    public DateTime CreatedOn { get; set; }

    public string CreatedBy { get; set; }

    public DateTime? ModifiedOn { get; set; }

    public string ModifiedBy { get; set; }

    public List<WorkDefinitionParameter> WorkDefinitionParams { get; set; }

    /// <summary>
    /// Only WorkDefinitionParams is created here; WorkItems and Schedulers stay null until assigned
    /// or loaded.
    /// </summary>
    public WorkDefinition()
    {
        WorkDefinitionParams = [];
    }

    public List<WorkItem> WorkItems { get; set; }

    public List<Scheduler> Schedulers { get; set; }

    [DefaultValue(false)]
    public bool CreateSession { get; set; }

    public long? AccessGroupId { get; set; }
    public AccessGroup AccessGroup { get; set; }

    /// <summary>
    /// Agent group ids are held as a plain array, not as navigation entities.
    /// </summary>
    public long[] AgentGroupIds { get; set; }

    public bool IsDeleted { get; set; }

    public DateTime? DeletedAt { get; set; }
}

/// <summary>
/// Row shape listing agents with their group, host name and host agent limit, keyed by AgentId. The
/// host fields are nullable for agents without a host.
/// </summary>
public sealed class WorkDefinitionAgentsViewModel
{
    [Key]
    public long AgentId { get; set; }
    public string AgentName { get; set; }
    public AgentAction AgentAction { get; set; }
    public string ClientVersion { get; set; }
    public AgentState AgentState { get; set; }
    public long AgentGroupId { get; set; }

    public long[] AccessGroupsIds { get; set; }

    public long? HostId { get; set; }
    public string HostName { get; set; }
    public int? HostAgentsLimit { get; set; }
}
