using GalmeRo.Workflows.Activities.Custom;

namespace GalmeRo.Workflows.Services.Contracts;

/// <summary>
/// Loading and registering are separate steps, so the caller decides which loaded types get
/// registered.
/// </summary>
public interface ICustomActivitiesLoader
{
    /// <summary>
    /// attempts to scan all the assemblies in the CustomActivities directory and returns the results
    /// </summary>
    /// <returns></returns>
    CustomActivitiesLoadResult LoadActivitiesFromAssemblies();
    
    /// <summary>
    /// openly register all activities that are embedded into custom activities directory
    /// </summary>
    /// <param name="customActivityList"></param>
    void RegisterCustomActivities(List<Type> customActivityList);
}
