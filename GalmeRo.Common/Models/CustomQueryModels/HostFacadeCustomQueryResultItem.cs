using System;
using System.Collections.Generic;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Attributes;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.CustomQueryModels;

/// <summary>
/// Unlike the plain host result, this one carries admin create, update and delete permissions.
/// </summary>
[Permission(
    PermissionEnum.HostRead,
    PermissionEnum.AdminHostCreate,
    PermissionEnum.AdminHostUpdate,
    PermissionEnum.AdminHostDelete)]
public sealed class HostFacadeCustomQueryResultItem : IRestrictedEntity
{
    /// <summary>
    /// Required: the full host entity must be supplied.
    /// </summary>
    public required Host Host { get; set; }

    public int AgentsLimit { get; set; }

    /// <summary>
    /// Номер подключения хоста к нашему серверу.
    /// </summary>
    public Guid? ConnectedId { get; set; }

    /// <summary>
    /// Информация о хосте, полученная при подключении.
    /// </summary>
    public string HostInformation { get; set; }

    /// <summary>
    /// Версия хоста, полученная при подключении.
    /// </summary>
    public string HostVersion { get; set; }

    public bool? IsAwaitingReconnection { get; set; }

    public long? LastPing { get; set; }

    /// <summary>
    /// Группа доступа
    /// </summary>
    public AccessGroup AccessGroup { get; set; }
    public long? AccessGroupId { get; set; }

    public long Id { get; set; }

    public DateTime CreatedOn { get; set; }

    public DateTime? ModifiedOn { get; set; }

    /// <summary>
    /// Empty rather than null when the host has no agents.
    /// </summary>
    public List<AgentFacade> Agents { get; set; } = new();
}
