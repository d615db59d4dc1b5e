/*
 * Joins flowchart branches and immediately continues on its single Out port.
 */
using Elsa.Workflows;
using Elsa.Workflows.Activities.Flowchart.Attributes;
using Elsa.Workflows.Activities.Flowchart.Contracts;
using GalmeRo.Workflows.Core.Activities;
using GalmeRo.Workflows.Contracts.Models;
namespace GalmeRo.Workflows.Elsa.Activities.Gateways;
[FlowNode("Out")]
internal sealed class MergeGatewayActivity : ActivityBase, IJoinNode
{
    public MergeGatewayActivity() : base() { }

    public MergeGatewayActivity(ActivityWrapper activityWrapper) : base(activityWrapper) { }

    /// <summary>
    /// WaitAny lets the join run as soon as any one incoming branch reaches it.
    /// </summary>
    public ForkJoinMode Mode => ForkJoinMode.WaitAny;

    protected override async ValueTask ExecuteAsync(ActivityExecutionContext context)
    {
        await context.CompleteActivityWithOutcomesAsync(PortOutcomes.Out.ToValidString());
    }
}
