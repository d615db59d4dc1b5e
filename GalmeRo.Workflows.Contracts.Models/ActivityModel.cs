/*
 * Represents one activity placed in a workflow, with its own Id, names, parameter and result lists
 * and optional metadata.
 */
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Contracts.Models.Presentation;

namespace GalmeRo.Workflows.Contracts.Models;

public sealed record ActivityModel
{
    /// <summary>
    /// Lists start empty so callers can add to them at once; Id stays Guid.Empty until set.
    /// </summary>
    public ActivityModel()
    {
        Parameters = [];
        Results = [];
    }

    public Guid Id { get; set; }
    public string UniqueName { get; set; } = null!;
    public string Name { get; set; } = null!;
    public string? Description { get; set; }
    public List<ActivityParameter> Parameters { get; set; }
    public List<ActivityResult> Results { get; set; }
    public ActivityMetadata? Metadata { get; set; }
}
