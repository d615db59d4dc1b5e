namespace GalmeRo.Workflows.Contracts.Models.Presentation;

/// <summary>
/// Metadata about a connection canvas, used for saving/loading workflow visual representations.
/// </summary>
public sealed record ConnectionCanvasMetadata
{
    /// <summary>
    /// Unique identifier for the connection
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    /// ID of the source port
    /// </summary>
    public Guid SourcePortId { get; set; }

    /// <summary>
    /// ID of the target port
    /// </summary>
    public Guid TargetPortId { get; set; }
}
