namespace GalmeRo.Workflows.Contracts.Models.Presentation;

/// <summary>
/// Represents an output/input port on an activity diagram that can be connected to other activities.
/// </summary>
public sealed record ActivityPort
{
    /// <summary>
    /// Parameterless constructor leaves Allignment and Outcome at their enum defaults; callers
    /// needing specific values use the two-argument constructor or set the properties.
    /// </summary>
    public ActivityPort()
    {
            
    }
    /// <summary>
    /// Only assigns the two properties; no validation.
    /// </summary>
    public ActivityPort(
        ActivityPortAlignment allignment,
        PortOutcomes outcome)
    {
        Allignment = allignment;
        Outcome = outcome;
    }

    /// <summary>
    /// Alignment of the port (left, top, right, bottom)
    /// </summary>
    public ActivityPortAlignment Allignment { get; set; }

    /// <summary>
    /// Outcome/result of the activity execution (success, failure, etc.)
    /// </summary>
    public PortOutcomes Outcome { get; set; }
}
