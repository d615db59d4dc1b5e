namespace GalmeRo.EventHandling.Events.Internal;

/// <summary>
/// Event raised when a workflow instance completes.
/// This is a workflow definition lifecycle event, separate from job lifecycle events.
/// </summary>
public sealed class WorkflowCompletedEvent : EventBase
{
    /// <summary>
    /// Gets the name of this event type.
    /// </summary>
    public override string EventTypeName => "WorkflowCompleted";

    /// <summary>
    /// Gets or sets the workflow instance identifier.
    /// </summary>
    public string WorkflowInstanceId { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the workflow schema ID.
    /// </summary>
    public long WorkflowSchemaId { get; set; }

    /// <summary>
    /// Gets or sets the workflow status.
    /// </summary>
    public string Status { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the completion date.
    /// </summary>
    public DateTime CompletedDate { get; set; }

    /// <summary>
    /// Gets or sets the workflow results (serialized).
    /// </summary>
    public string? Results { get; set; }
}
