/*
 * Maps a user-defined event type to a table of the master database, with an optional access group
 * and audit fields; EventSubscription and EventLog point at it through their nullable
 * CustomEventTypeId.
 */
using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Interfaces;
using GalmeRo.EventHandling.Abstractions.Enums;

namespace GalmeRo.EventHandling.Core.Data.Models;

/// <summary>
/// A user-defined event type; DataSchema is the JSON Schema its payloads are checked against.
/// </summary>
public class CustomEventType : IEntity, IRestrictedEntity, IAuditableEntity
{
    [Key]
    public long Id { get; set; }

    public string Name { get; set; }

    public string? DisplayName { get; set; }

    public string? Description { get; set; }

    public EventCategory Category { get; set; }

    public string? DataSchema { get; set; }

    public bool IsActive { get; set; }

    public long? AccessGroupId { get; set; }
    public AccessGroup? AccessGroup { get; set; }

    /// <summary>
    /// Subscriptions bound to this type, matched through their CustomEventTypeId.
    /// </summary>
    public List<EventSubscription> Subscriptions { get; set; }

    public DateTime CreatedOn { get; set; }
    public string CreatedBy { get; set; }
    public DateTime? ModifiedOn { get; set; }
    public string? ModifiedBy { get; set; }
}
