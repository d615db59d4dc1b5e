/*
 * Result row for a custom host query. It holds the host's settings and screen size, its connection
 * details, its access group as both an id and an entity, and its agents as AgentAdminFacade items.
 */
using System;
using System.Collections.Generic;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Attributes;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.CustomQueryModels;

/// <summary>
/// Only HostRead is named; the create, update and delete slots are Undefined.
/// </summary>
[Permission(
    PermissionEnum.HostRead,
    PermissionEnum.Undefined,
    PermissionEnum.Undefined,
    PermissionEnum.Undefined)]
public sealed class HostCustomQueryResultItem : IRestrictedEntity
{
    public long Id { get; set; }

    public Guid Key { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public bool WithCredential { get; set; }

    /// <summary>
    /// Screen size is optional, and either dimension may be null on its own.
    /// </summary>
    public int? ScreenWidth { get; set; }

    public int? ScreenHeight { get; set; }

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
    public long? AccessGroupId { get; set; }
    public AccessGroup AccessGroup { get; set; }

    public DateTime CreatedOn { get; set; }

    public DateTime? ModifiedOn { get; set; }

    /// <summary>
    /// Starts empty, so a host with no agents yields an empty list rather than null.
    /// </summary>
    public List<AgentAdminFacade> Agents { get; set; } = new();
}
