/*
 * Data records describing a custom event type, with its category, schema text, access group, audit
 * fields and a count of active subscriptions. The New variant adds nothing, while the Edit variant
 * adds the numeric Id.
 */
using GalmeRo.EventHandling.Abstractions.Enums;

namespace GalmeRo.EventHandling.Abstractions.Models;

public record CustomEventTypeModel
{
    public string Name { get; set; } = string.Empty;
    public string? DisplayName { get; set; } = string.Empty;
    public string? Description { get; set; }
    public EventCategory Category { get; set; }
    public string? DataSchema { get; set; } = string.Empty;
    public bool IsActive { get; set; } = true;
    public long? AccessGroupId { get; set; }
    public string? AccessGroupName { get; set; }
    
    /// <summary>
    /// Defaults to the UTC time at which the record instance is constructed.
    /// </summary>
    public DateTime  CreatedOn { get; set; } = DateTime.UtcNow;
    public string     CreatedBy { get; set; } = string.Empty;
    public DateTime? ModifiedOn { get; set; } = null;
    public string?    ModifiedBy { get; set; } = string.Empty;
    
    public int ActiveSubscriptionsCount { get; set; }
}

public record CustomEventTypeModelNew : CustomEventTypeModel;
public record CustomEventTypeModelEdit : CustomEventTypeModel
{
    public long Id { get; set; }
}
