/*
 * Entity of the master database that binds either a custom event type or an internal event message
 * name to one handler, with an optional event filter and the handler's settings as JSON. Its
 * Permission attribute names the read, create, update and delete permissions of subscriptions.
 * IsActive is switched through SetActive and SetInactive.
 */
using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Attributes;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Interfaces;
using GalmeRo.EventHandling.Abstractions.Enums;

namespace GalmeRo.EventHandling.Core.Data.Models;

/// <summary>
/// Binds a custom event type or an internal event message (observed entity and status) to one
/// handler; HandlerConfiguration is the handler's settings as JSON.
/// </summary>
[Permission(PermissionEnum.EventSubscriptionRead, PermissionEnum.EventSubscriptionCreate, PermissionEnum.EventSubscriptionUpdate, PermissionEnum.EventSubscriptionDelete)]
public class EventSubscription : IEntity, IRestrictedEntity, IAuditableEntity
{
    [Key]
    public long Id { get; set; }

    public string Name { get; set; }

    public string? Description { get; set; }

    /// <summary>
    /// Nullable: a subscription bound to an internal message name leaves it unset.
    /// </summary>
    public long? CustomEventTypeId { get; set; }
    public CustomEventType? CustomEventType { get; set; }

    public string? InternalEventMessageName { get; set; }

    public string? EventFilter { get; set; }

    public EventHandlerTypes HandlerType { get; set; }

    public string? HandlerConfiguration { get; set; }

    public string? ObservableEntityId { get; set; }

    /// <summary>
    /// Status of the observed entity kept as a plain int, not as an enum.
    /// </summary>
    public int? ObservableEntityStatus { get; set; }

    public string? ActionEntityId { get; set; }

    public int Priority { get; set; }

    public bool IsActive { get; set; }

    public long? AccessGroupId { get; set; }
    public AccessGroup? AccessGroup { get; set; }

    public DateTime CreatedOn { get; set; }
    public string CreatedBy { get; set; }
    public DateTime? ModifiedOn { get; set; }
    public string? ModifiedBy { get; set; }

    /// <summary>
    /// Only sets the flag on the tracked object; the change reaches the database when the context
    /// saves.
    /// </summary>
    public void SetActive()
    {
        IsActive = true;
    }

    public void SetInactive()
    {
        IsActive = false;
    }
}
