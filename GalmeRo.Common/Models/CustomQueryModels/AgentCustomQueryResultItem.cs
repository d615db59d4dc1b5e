/*
 * Flat result row for a custom agent query. It joins host and connection details onto the agent's
 * own fields and lists the agent's groups.
 */
using System;
using System.Collections.Generic;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Attributes;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.CustomQueryModels;

/// <summary>
/// The attribute names AgentRead for the first slot and Undefined for the other three.
/// </summary>
[Permission(
    PermissionEnum.AgentRead,
    PermissionEnum.Undefined,
    PermissionEnum.Undefined,
    PermissionEnum.Undefined)]
public sealed class AgentCustomQueryResultItem : IRestrictedEntity
{
    public long Id { get; set; }

    public long? AccessGroupId { get; set; }

    public Guid Key { get; set; }

    public string Name { get; set; }

    public long? HostId { get; set; }

    public string HostName { get; set; }

    public bool IsHostConnect { get; set; }

    public string Description { get; set; }

    public AgentAction? Action { get; set; }

    public string ConnectedInfo { get; set; }

    public string ConnectedVersion { get; set; }
    public bool? ConnectedIsAwaiting { get; set; }

    public AgentState State { get; set; }

    public DateTime CreatedOn { get; set; }

    public DateTime? ModifiedOn { get; set; }

    /// <summary>
    /// Initialized to an empty list, so callers can enumerate it or add to it without a null check
    /// when the query fills nothing.
    /// </summary>
    public List<AgentGroup> AgentGroups { get; set; } = new();
}
