/*
 * Describes an activity type by its names and description, the parameters and results it declares,
 * and the block layout used to draw it.
 */
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Contracts.Models.Presentation;

namespace GalmeRo.Workflows.Contracts.Models;

public sealed record ActivityDefinition
{
    public string UniqueName { get; set; } = null!;
    public string Name { get; set; } = null!;
    public string? Description { get; set; }
    /// <summary>
    /// Starts with empty parameter and result lists rather than null.
    /// </summary>
    public ActivityInterface ActivityInterface { get; set; } = new()
    {
        Parameters = [],
        Results = []
    };

    /// <summary>
    /// By default the top, bottom and left ports use the In outcomes, the right port uses Out, and
    /// no error path is shown.
    /// </summary>
    public BlockInterface BlockInterface { get; set; } = new()
    {
        Ports =
        [
            new ActivityPort(ActivityPortAlignment.Top, PortOutcomes.InTop),
            new ActivityPort(ActivityPortAlignment.Bottom, PortOutcomes.InBottom),
            new ActivityPort(ActivityPortAlignment.Left, PortOutcomes.InLeft),
            new ActivityPort(ActivityPortAlignment.Right, PortOutcomes.Out)
        ],
        HasErrorPath = false
    };
}
