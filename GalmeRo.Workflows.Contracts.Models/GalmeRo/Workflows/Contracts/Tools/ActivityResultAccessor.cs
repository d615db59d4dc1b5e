/*
 * Reads activity results from a map keyed by activity Id; GetActivityResultValue calls
 * GetActivityResult, which takes the list from ListActivityResultsById and finds a result by name.
 */
using GalmeRo.Workflows.Contracts.Models.Parameters;
namespace GalmeRo.Workflows.Contracts.Tools;

public static class ActivityResultAccessor
{
    public static ActivityResultHelperInternal Create(
        Dictionary<Guid, List<ActivityResult>> activitiesResults)
    {
        return new ActivityResultHelperInternal(activitiesResults);
    }

    public class ActivityResultHelperInternal(Dictionary<Guid, List<ActivityResult>> activitiesResults)
    {
        public string? GetActivityResultValue(ActivityResultParameter resultParam)
        {
            // Returns null both when no result matches and when the match has a null Value.
            return GetActivityResult(resultParam)?.Value;
        }

        public ActivityResult? GetActivityResult(ActivityResultParameter resultParam)
        {
            var results = ListActivityResultsById(resultParam.ActivityId);
            // Find returns the first match; names compare case-insensitively under current
            // culture, so "Total" matches "TOTAL".
            return results?.Find(x => x.Name.Equals(resultParam.ResultName, StringComparison.CurrentCultureIgnoreCase));
        }

        public List<ActivityResult> ListActivityResultsById(Guid activityId)
        {
            // An unknown Id gives a new empty list; a known Id gives the stored list itself, so
            // changing it changes the map.
            return activitiesResults.TryGetValue(activityId, out var results)
                ? results
                : [];
        }
    }
}
