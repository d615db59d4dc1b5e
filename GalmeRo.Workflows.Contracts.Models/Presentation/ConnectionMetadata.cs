namespace GalmeRo.Workflows.Contracts.Models.Presentation;

/// <summary>
/// Connection metadata data model for presenting information about how connections between activities are displayed
/// </summary>
public sealed record ConnectionMetadata
{
    /// <summary>
    /// Not initialized, so it holds null until a caller sets it.
    /// </summary>
    public ConnectionCanvasMetadata Link { get; set; }
}
