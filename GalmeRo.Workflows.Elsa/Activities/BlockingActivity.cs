/*
 * Runs a wrapped activity, then parks the workflow on a bookmark until an outside signal resumes
 * it. Execution stores the first results and creates a bookmark named after the workflow instance
 * and the activity Id. On resume, the first value of a string array held in the OUTSIDE_PARAMS
 * custom property becomes the result, and the step leaves by Out; otherwise it leaves by Failed.
 */
using Elsa.Extensions;
using Elsa.Workflows;
using Elsa.Workflows.Activities.Flowchart.Attributes;
using Elsa.Workflows.Models;
using GalmeRo.Workflows.Core.Activities;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Core.Data.Serializers;
using GalmeRo.Workflows.Elsa.Extensions;
namespace GalmeRo.Workflows.Elsa.Activities;
[FlowNode("Out", "Failed")]
internal sealed class BlockingActivity : ActivityBase
{
    public BlockingActivity() : base() { }

    public BlockingActivity(ActivityWrapper activityWrapper) : base(activityWrapper) { }

    protected override async ValueTask ExecuteAsync(ActivityExecutionContext context)
    {
        // Deserialized outside the try, so a malformed Payload throws past the Failed path.
        var incomingParams = ActivityParametersSerializer.Deserialize(Payload.Get(context));
        try
        {
            //executing the activity
            var results = await ActivityWrapper.ExecuteAsync(incomingParams, CollectActivityResults(context), context.CancellationToken);

            //creating a bookmark with an unique name - OnWorkflowResumeAsync is the activity callback
            var bookmarkName = new ActivityUniqueKey(ActivityWrapper.WorkflowContext.InstanceId, Id).ToString();

            // The activity is not completed here, so it stays waiting on this bookmark, and
            // OnWorkflowResumeAsync runs when the bookmark is resumed.
            context.CreateBookmark(new CreateBookmarkArgs
            {
                BookmarkName = bookmarkName,
                Callback = OnWorkflowResumeAsync
            });
            context.SetResult(ElsaActivityResult.Success(Id, results));
        }
        catch (Exception ex)
        {
            if (ActivityWrapper.Implementation.BlockInterface.HasErrorPath && context.ShouldAffectProcessStatus(PortOutcomes.Failed))
            {
                context.SetResult(ElsaActivityResult.Error(Id, ex.ToString()));
                await context.CompleteActivityWithOutcomesAsync(PortOutcomes.Failed.ToString());
            }
            else
            {
                throw;
            }
        }
    }

    private async ValueTask OnWorkflowResumeAsync(ActivityExecutionContext context)
    {
        // Takes the first declared result and sets its Value in place, or builds an
        // AWAITING_RESULT text result when none is declared.
        var result = ActivityWrapper.Implementation.ActivityInterface.Results.FirstOrDefault() ?? new ActivityResult(Constants.Incomes.AWAITING_RESULT, ActivityDataTypes.Text);
        if (CustomProperties.TryGetValue(Constants.Incomes.OUTSIDE_PARAMS, out var values) && values is string[] stringValues)
        {
            result.Value = stringValues.FirstOrDefault();
            context.SetResult(ElsaActivityResult.Success(Id, new List<ActivityResult> { result }));
            await context.CompleteActivityWithOutcomesAsync(PortOutcomes.Out.ToString());
        }
        else
        {
            // Without a string array the step ends on Failed with no new result set, yet the
            // wrapper below is still notified with the unfilled result.
            await context.CompleteActivityWithOutcomesAsync(PortOutcomes.Failed.ToString());
        }

        await ActivityWrapper.OnAwaitingCompletedAsync(result);
    }
}
