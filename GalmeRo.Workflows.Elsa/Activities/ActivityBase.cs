/*
 * Bases the workflow steps on an Elsa activity whose result is a list of ElsaActivityResult, and
 * ties each step to the ActivityWrapper that does the real work. The wrapper constructor
 * serializes the wrapper's incoming parameters into the Payload input and copies its Id and Name.
 * Derived steps deserialize Payload when they run. Shared helpers read the results of completed
 * activities in the same workflow run and write custom properties onto an activity found by its
 * Guid.
 */
using Elsa.Extensions;
using Elsa.Workflows;
using Elsa.Workflows.Activities.Flowchart.Contracts;
using Elsa.Workflows.Activities.Flowchart.Models;
using Elsa.Workflows.Memory;
using Elsa.Workflows.Models;
using GalmeRo.Workflows.Core.Activities;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Core.Data.Serializers;
using System.Text.Json.Serialization;
namespace GalmeRo.Workflows.Elsa.Activities;
internal abstract class ActivityBase : Activity<List<ElsaActivityResult>>
{
    /// <summary>
    /// Kept out of JSON, so parameters survive serialization only through the Payload string.
    /// </summary>
    [JsonIgnore]
    public ActivityWrapper ActivityWrapper { get; set; }
    public Input<string> Payload { get; set; }

    /// <summary>
    /// The parameterless form leaves Payload empty and ActivityWrapper unset.
    /// </summary>
    protected ActivityBase() : base()
    {
        Payload = new Input<string>(string.Empty);
    }

    protected ActivityBase(ActivityWrapper currentActivityWrapper) : this()
    {
        var incomingParams = ActivityParametersSerializer.Serialize(currentActivityWrapper.IncomingParameters);
        Payload = new Input<string>(incomingParams);

        Id = currentActivityWrapper.Implementation.Id.ToString();
        Name = currentActivityWrapper.Implementation.Name;
        ActivityWrapper = currentActivityWrapper;
    }

    protected static Dictionary<Guid, List<ActivityResult>> CollectActivityResults(ActivityExecutionContext context)
    {
        var results = new Dictionary<Guid, List<ActivityResult>>();

        foreach (var activityContext in context.WorkflowExecutionContext.ActivityExecutionContexts.Where(x => x.IsCompleted))
        {
            // Results that are not ElsaActivityResult, or whose ActivityId does not parse as a
            // Guid, are skipped. When the same id appears twice, the entry is overwritten, so the
            // context enumerated last wins.
            if (activityContext.GetResult(activityContext.Activity) is ElsaActivityResult activityResult && 
                Guid.TryParse(activityResult.ActivityId, out Guid activityId) &&
                !results.TryAdd(activityId, activityResult.Value))
            {
                results[activityId] = activityResult.Value;
            }
        }

        return results;
    }

    protected static void SetCustomProperty(
        ActivityExecutionContext context,
        string key,
        object value,
        Guid? targetActivityId = null)
    {
        // With no target the current activity is used, and its Id must parse as a Guid or the Guid
        // constructor throws.
        var targetElsaActivity = GetActivityById(targetActivityId ?? new Guid(context.Activity.Id), context);

        // An id that finds no activity does nothing; an existing key is replaced rather than
        // added.
        if (targetElsaActivity != null &&
            !targetElsaActivity.CustomProperties.TryAdd(key, value))
        {
            targetElsaActivity.CustomProperties.SetPropertyValue(key, value);
        }
    }

    protected static IActivity? GetActivityById(Guid activityId, ActivityExecutionContext context)
    {
        return context.WorkflowExecutionContext.FindActivityById(activityId.ToString().ToLower());
    }
}
