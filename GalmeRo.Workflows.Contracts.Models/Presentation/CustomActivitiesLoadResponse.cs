namespace GalmeRo.Workflows.Contracts.Models.Presentation;

/// <summary>
/// Contains the results of loading custom activities from external assemblies.
/// </summary>
public sealed record CustomActivitiesLoadResponse
{
    /// <summary>
    /// Successfully loaded activities, grouped by library name.
    /// </summary>
    public Dictionary<string, List<string>> SuccessfullyLoadedActivities { get; set; } = new();

    /// <summary>
    /// Error messages for any activities that failed to load.
    /// </summary>
    public List<string> Errors { get; set; } = [];
}
