namespace GalmeRo.Workflows.Contracts.Models.Presentation;

/// <summary>
/// Basic workflow information including ID, name, description, and optional access group association.
/// </summary>
public record WorkflowBaseInfo
{
    /// <summary>
    /// Database ID of the workflow.
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// Human-readable name of the workflow.
    /// </summary>
    public string? Name { get; set; }

    /// <summary>
    /// Detailed description of the workflow.
    /// </summary>
    public string? Description { get; set; }

    /// <summary>
    /// Optional access group ID for permission-based workflow access control.
    /// </summary>
    public long? AccessGroupId { get; set; }
}
