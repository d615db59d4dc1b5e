/*
 * Groups loaded activity types by assembly path and lists failed assembly paths.
 */
namespace GalmeRo.Workflows.Activities.Custom;

public sealed record CustomActivitiesLoadResult
{
    public Dictionary<string, List<Type>> SuccessfullyLoadedActivities { get; set; } = [];
    public List<string> FailedAssemblies { get; set; } = [];
}
