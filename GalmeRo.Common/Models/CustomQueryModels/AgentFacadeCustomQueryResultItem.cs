/*
 * Result row for a custom agent query that carries whole Agent, Host and AccessGroup entities
 * rather than copied columns, plus connection state and the agent's groups.
 */
using System;
using System.Collections.Generic;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Attributes;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.CustomQueryModels;

[Permission(
    PermissionEnum.AgentRead,
    PermissionEnum.Undefined,
    PermissionEnum.Undefined,
    PermissionEnum.Undefined)]
public sealed class AgentFacadeCustomQueryResultItem : IRestrictedEntity
{
    /// <summary>
    /// A required member: any object initializer must set Agent, or the code does not compile.
    /// </summary>
    public required Agent Agent { get; set; }

    public Host Host { get; set; }

    public bool IsHostConnect { get; set; }

    public string ConnectedInfo { get; set; }

    public string ConnectedVersion { get; set; }

    public bool? ConnectedIsAwaiting { get; set; }

    public AgentState State { get; set; }

    public AccessGroup AccessGroup { get; set; }
    public long? AccessGroupId { get; set; }

    public long Id { get; set; }

    public DateTime CreatedOn { get; set; }

    public DateTime? ModifiedOn { get; set; }

    /// <summary>
    /// Starts as an empty list rather than null.
    /// </summary>
    public List<AgentGroup> AgentGroups { get; set; } = new();
}
