/*
 * Describes a directed link from one activity to another, naming both by Guid, with optional port
 * names and presentation metadata.
 */
using GalmeRo.Workflows.Contracts.Models.Presentation;

namespace GalmeRo.Workflows.Contracts.Models;

public sealed record ActivityConnectionModel
{
    public ActivityConnectionModel()
    {
        Id = Guid.NewGuid();
    }

    public ActivityConnectionModel(Guid sourceId, Guid targetId)
    {
        Id = Guid.NewGuid();
        SourceId = sourceId;
        TargetId = targetId;
    }

    /// <summary>
    /// Keeps a caller-supplied Id so a stored connection keeps its identity; the other two
    /// constructors mint a fresh Guid.
    /// </summary>
    public ActivityConnectionModel(Guid id, Guid sourceId, Guid targetId)
    {
        Id = id;
        SourceId = sourceId;
        TargetId = targetId;
    }

    public Guid Id { get; set; }
    public Guid SourceId { get; set; }
    public string? SourcePort { get; set; }
    public Guid TargetId { get; set; }
    public string? TargetPort { get; set; }
    public ConnectionMetadata? Metadata { get; set; }
}
