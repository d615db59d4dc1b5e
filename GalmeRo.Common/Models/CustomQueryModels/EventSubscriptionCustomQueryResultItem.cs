/*
 * Flat result row for a custom event subscription query, adding author and access group names to
 * the subscription's own fields.
 */
using System;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Attributes;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.CustomQueryModels;

/// <summary>
/// Unlike the agent and host rows, all four permission slots name a distinct EventSubscription
/// permission.
/// </summary>
[Permission(
    PermissionEnum.EventSubscriptionRead,
    PermissionEnum.EventSubscriptionCreate,
    PermissionEnum.EventSubscriptionUpdate,
    PermissionEnum.EventSubscriptionDelete)]
public sealed class EventSubscriptionCustomQueryResultItem : IRestrictedEntity
{
    public long Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string AuthorId { get; set; }
    public string AuthorName { get; set; }
    public string EventMessageTypeName { get; set; }
    public string ObservableEntityId { get; set; }
    /// <summary>
    /// Status and handler type are raw integers, not enums, so any mapping to meaning lies outside
    /// this class.
    /// </summary>
    public int? ObservableEntityStatus { get; set; }
    public bool IsActive { get; set; }
    public int HandlerType { get; set; }
    public string ActionEntityId { get; set; }
    public long? AccessGroupId { get; set; }
    public string AccessGroupName { get; set; }

    public DateTime CreatedOn { get; set; }

    public DateTime? ModifiedOn { get; set; }
}
