namespace GalmeRo.EventHandling.Events.Internal;

/// <summary>
/// Event raised when a work item completes.
/// </summary>
public sealed class WorkItemCompletedEvent : EventBase
{
    /// <summary>
    /// Gets the name of this event type.
    /// </summary>
    public override string EventTypeName => "WorkItemCompleted";

    /// <summary>
    /// Gets or sets the work item identifier.
    /// </summary>
    public long WorkItemId { get; set; }

    /// <summary>
    /// Gets or sets the work definition identifier.
    /// </summary>
    public long WorkDefinitionId { get; set; }

    /// <summary>
    /// Gets or sets the status.
    /// </summary>
    public string Status { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the completion date.
    /// </summary>
    public DateTime CompletedDate { get; set; }

    /// <summary>
    /// Gets or sets the results (serialized).
    /// </summary>
    public string? Results { get; set; }
}
