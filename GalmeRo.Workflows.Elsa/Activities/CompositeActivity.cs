/*
 * Runs a wrapped activity and stores either its results or the exception text as the Elsa result.
 */
using Elsa.Extensions;
using Elsa.Workflows;
using GalmeRo.Workflows.Core.Activities;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Core.Data.Serializers;
namespace GalmeRo.Workflows.Elsa.Activities;
internal sealed class CompositeActivity : ActivityBase
{
    public CompositeActivity() : base() { }

    public CompositeActivity(ActivityWrapper activityWrapper) : base(activityWrapper) { }

    protected override async ValueTask ExecuteAsync(ActivityExecutionContext context)
    {
        var incomingParams = ActivityParametersSerializer.Deserialize(Payload.Get(context));
        try
        {
            var results = await ActivityWrapper.ExecuteAsync(incomingParams, CollectActivityResults(context), context.CancellationToken);
            context.SetResult(ElsaActivityResult.Success(Id, results));
        }
        catch (Exception ex)
        {
            // The exception never propagates and HasErrorPath is not consulted; no Failed outcome
            // is taken either.
            context.SetResult(ElsaActivityResult.Error(Id, ex.ToString()));
        }
    }
}
