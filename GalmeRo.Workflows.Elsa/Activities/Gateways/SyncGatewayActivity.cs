/*
 * Synchronizes parallel flowchart branches, then continues on its single Out port.
 */
using Elsa.Workflows;
using Elsa.Workflows.Activities.Flowchart.Attributes;
using Elsa.Workflows.Activities.Flowchart.Contracts;
using GalmeRo.Workflows.Core.Activities;
using GalmeRo.Workflows.Contracts.Models;
namespace GalmeRo.Workflows.Elsa.Activities.Gateways;
[FlowNode("Out")]
internal sealed class SyncGatewayActivity : ActivityBase, IJoinNode
{
    public SyncGatewayActivity() : base() { }

    public SyncGatewayActivity(ActivityWrapper activityWrapper) : base(activityWrapper) { }

    /// <summary>
    /// WaitAll holds the join until every incoming branch has reached it, unlike the WaitAny merge
    /// gateway.
    /// </summary>
    public ForkJoinMode Mode => ForkJoinMode.WaitAll;

    protected override async ValueTask ExecuteAsync(ActivityExecutionContext context)
    {
        await context.CompleteActivityWithOutcomesAsync(PortOutcomes.Out.ToValidString());
    }
}
