/*
 * Runs a wrapped activity and completes on a port chosen from its results. The port is Out by
 * default, the value of an outcome result when one is present, or Failed when execution throws and
 * an error path exists. The finally block sets the result and completes the activity whichever
 * branch ran.
 */
using Elsa.Extensions;
using Elsa.Workflows;
using Elsa.Workflows.Activities.Flowchart.Attributes;
using GalmeRo.Workflows.Core.Activities;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Core.Data.Serializers;
using GalmeRo.Workflows.Elsa.Extensions;
namespace GalmeRo.Workflows.Elsa.Activities;
[FlowNode("Out", "Failed")]
internal sealed class RegularActivity : ActivityBase
{
    public RegularActivity() : base() { }

    public RegularActivity(ActivityWrapper activityWrapper) : base(activityWrapper) { }

    protected override async ValueTask ExecuteAsync(ActivityExecutionContext context)
    {
        ElsaActivityResult? activityResult = null;
        var outcome = PortOutcomes.Out.ToValidString();

        try
        {
            // Deserialization sits inside the try here, so a malformed Payload can also take the
            // Failed path.
            var incomingParams = ActivityParametersSerializer.Deserialize(Payload.Get(context));
            var results = await ActivityWrapper.ExecuteAsync(incomingParams, CollectActivityResults(context), context.CancellationToken);
            activityResult = ElsaActivityResult.Success(Id, results);
            var activityResultItem = results.Find(x => x.Name.Equals(Constants.Outcomes.OUTCOME, StringComparison.CurrentCultureIgnoreCase));

            // An outcome result with a non-empty value replaces Out; a missing or empty one keeps
            // Out.
            if (activityResultItem is not null && !string.IsNullOrEmpty(activityResultItem.Value))
            {
                outcome = activityResultItem.Value;
            }
        }
        catch(Exception ex)
        {
            if (ActivityWrapper.Implementation.BlockInterface.HasErrorPath && context.ShouldAffectProcessStatus(PortOutcomes.Failed))
            {
                outcome = PortOutcomes.Failed.ToValidString();
                activityResult = ElsaActivityResult.Error(Id, ex.ToString());
            }
            else
            {
                // The empty outcome tells finally to complete without an outcome before the
                // exception propagates. At that point activityResult is still null unless results
                // were already built.
                outcome = string.Empty;
                throw;
            }
        }
        finally
        {
            //before completing the activity, we need to set the result again or otherwise it won't be available - e.g. next activity will not receive an input
            context.SetResult(activityResult);

            if (string.IsNullOrEmpty(outcome))
            {
                await context.CompleteActivityAsync(activityResult);
            }
            else
            {
                await context.CompleteActivityWithOutcomesAsync(outcome);
            }
        }   
    }
}
