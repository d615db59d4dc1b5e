using System.Linq;

namespace GalmeRo.Workflows.Contracts.Models.Presentation;

/// <summary>
/// Activity metadata data model for presenting information about how activities are displayed – color, position, and ports
/// </summary>
public sealed record ActivityMetadata
{
    public ActivityCanvasMetadata? Block { get; set; }

    /// <summary>
    /// Creates default metadata for an activity based on its definition. This is used when an activity does not have any existing metadata in the schema.
    /// </summary>
    public static ActivityMetadata DefaultActivityMetadata(ActivityDefinition activityDefinition)
    {
        // Places the block at the origin and visible, with one port per interface port.
        return new ActivityMetadata
        {
            Block = new ActivityCanvasMetadata
            {
                CoordinateX = 0,
                CoordinateY = 0,
                IsHidden = false,
                Ports = activityDefinition.BlockInterface.Ports.Select(p => new ActivityPortMetadata
                {
                    Id = Guid.NewGuid(),
                    Alignment = p.Allignment
                }).ToList()
            }
        };

    }
}
