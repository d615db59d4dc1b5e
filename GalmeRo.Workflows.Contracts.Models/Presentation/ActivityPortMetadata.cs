namespace GalmeRo.Workflows.Contracts.Models.Presentation;

/// <summary>
/// Metadata about an activity port, used for saving/loading workflow visual representations.
/// </summary>
public sealed record ActivityPortMetadata
{
    /// <summary>
    /// Unique identifier for the port
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    /// Alignment of the port (left, top, right, bottom)
    /// </summary>
    public ActivityPortAlignment Alignment { get; set; }
}
