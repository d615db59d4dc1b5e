/*
 * Describes an event subscription: which event it names, by custom type or internal message name,
 * an optional filter, the handler type and its settings, priority, active flag, access group and
 * audit fields.
 */
namespace GalmeRo.EventHandling.Abstractions.Models;

using GalmeRo.EventHandling.Abstractions.Enums;

public record EventSubscriptionModel
{
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public long? CustomEventTypeId { get; set; }
    public string? CustomEventTypeName { get; set; }
    public string? InternalEventMessageName { get; set; }
    public string? EventFilter { get; set; }
    public EventHandlerTypes HandlerType { get; set; }
    /// <summary>
    /// Starts empty; record equality compares this dictionary by reference, so equal settings held
    /// in different dictionaries are not equal.
    /// </summary>
    public Dictionary<string, object?> HandlerConfiguration { get; set; } = [];
    public string? ObservableEntityId { get; set; }
    public int? ObservableEntityStatus { get; set; }
    public string? ActionEntityId { get; set; }
    public int Priority { get; set; }
    public bool IsActive { get; set; }
    public long? AccessGroupId { get; set; }
    public string? AccessGroupName { get; set; }
    public DateTime CreatedOn { get; set; }
    public string CreatedBy { get; set; } = string.Empty;
    public DateTime? ModifiedOn { get; set; }
    public string? ModifiedBy { get; set; }
}
