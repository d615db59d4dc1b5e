/*
 * Runs a wrapped condition and routes the flowchart by the value the wrapper returns in its
 * outcome result. That value names the port to take, such as Then or Else.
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
[FlowNode("Out", "Failed", "Then", "Else")]
internal sealed class ConditionActivity : ActivityBase
{
    public ConditionActivity() : base() { }

    public ConditionActivity(ActivityWrapper activityWrapper) : base(activityWrapper) { }

    protected override async ValueTask ExecuteAsync(ActivityExecutionContext context)
    {
        var incomingParams = ActivityParametersSerializer.Deserialize(Payload.Get(context));
        try
        {
            var results = await ActivityWrapper.ExecuteAsync(incomingParams, CollectActivityResults(context), context.CancellationToken);
            // Matched by name, ignoring case under the current culture; its Value is used as the
            // outcome unchanged.
            var outcome = results.Find(x => x.Name.Equals(Constants.Outcomes.OUTCOME, StringComparison.CurrentCultureIgnoreCase));

            if (outcome is not null && !string.IsNullOrEmpty(outcome.Value))
            {
                context.SetResult(ElsaActivityResult.Success(Id, results));
                await context.CompleteActivityWithOutcomesAsync(outcome.Value);
            }
            else
            {
                // Thrown inside the try, so a missing or empty outcome is handled like any other
                // failure by the catch below.
                throw new ArgumentException("Condition - The target activity is not defined.");
            }
        }
        catch (Exception ex)
        {
            // On failure an error result is set. As for a regular step, the activity completes
            // with the Failed outcome when it has an error path; otherwise the error fails the run.
            context.SetResult(ElsaActivityResult.Error(Id, ex.ToString()));
            // The error result is already set before this choice, so it remains even when the
            // exception is rethrown.
            if (ActivityWrapper.Implementation.BlockInterface.HasErrorPath && context.ShouldAffectProcessStatus(PortOutcomes.Failed))
                await context.CompleteActivityWithOutcomesAsync(PortOutcomes.Failed.ToValidString());
            else
                throw;
        }
    }
}
