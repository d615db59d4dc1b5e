namespace GalmeRo.EventHandling.Events.Internal;

/// <summary>
/// Event raised when a work item fails with an error.
/// </summary>
public sealed class WorkItemFailedEvent : EventBase
{
    /// <summary>
    /// Gets the name of this event type.
    /// </summary>
    public override string EventTypeName => "WorkItemFailed";

    /// <summary>
    /// Gets or sets the work item identifier.
    /// </summary>
    public long WorkItemId { get; set; }

    /// <summary>
    /// Gets or sets the work definition identifier.
    /// </summary>
    public long WorkDefinitionId { get; set; }

    /// <summary>
    /// Gets or sets the error message.
    /// </summary>
    public string Error { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the failure date.
    /// </summary>
    public DateTime FailedDate { get; set; }

    /// <summary>
    /// Gets or sets the stack trace, if available.
    /// </summary>
    public string? StackTrace { get; set; }
}
