namespace GalmeRo.EventHandling.Events.Internal;

/// <summary>
/// Event raised when a workflow instance fails with an error.
/// </summary>
public sealed class WorkflowFailedEvent : EventBase
{
    /// <summary>
    /// Gets the name of this event type.
    /// </summary>
    public override string EventTypeName => "WorkflowFailed";

    /// <summary>
    /// Gets or sets the workflow instance identifier.
    /// </summary>
    public string WorkflowInstanceId { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the workflow schema ID.
    /// </summary>
    public long WorkflowSchemaId { get; set; }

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
