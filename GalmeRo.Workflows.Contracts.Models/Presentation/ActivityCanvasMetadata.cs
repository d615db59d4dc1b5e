namespace GalmeRo.Workflows.Contracts.Models.Presentation;

/// <summary>
/// Metadata about an activity canvas, used for saving/loading workflow visual representations.
/// </summary>
public sealed record ActivityCanvasMetadata
{
    /// <summary>
    /// Unique identifier for the activity
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    /// X coordinate of the activity on canvas
    /// </summary>
    public float CoordinateX { get; set; }

    /// <summary>
    /// Y coordinate of the activity on canvas
    /// </summary>
    public float CoordinateY { get; set; }

    /// <summary>
    /// Collection of ports on this activity
    /// </summary>
    public List<ActivityPortMetadata> Ports { get; set; } = [];

    /// <summary>
    /// Whether the activity is hidden
    /// </summary>
    public bool IsHidden { get; set; }
}
