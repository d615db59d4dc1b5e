/*
 * Decides whether an activity's result on a given port should count toward the process status,
 * based on the outbound connections of the first Flowchart in the workflow's node lookup.
 */
using System.Linq;
using Elsa.Workflows;
using Elsa.Workflows.Activities.Flowchart.Activities;
using GalmeRo.Workflows.Contracts.Models;

namespace GalmeRo.Workflows.Elsa.Extensions;

public static class ActivityExecutionContextExtensions
{
    /// <summary>
    /// Returns true for an activity with no outbound connection; otherwise it returns true only
    /// when an outbound connection leaves from a port named portName.ToString().
    /// </summary>
    public static bool ShouldAffectProcessStatus(this ActivityExecutionContext context, PortOutcomes portName)
    {
        // With no Flowchart among the node lookup keys, the answer is always false.
        var flowchart = context.WorkflowExecutionContext.NodeActivityLookup.Keys.OfType<Flowchart>().FirstOrDefault();

        if (flowchart is null) return false;

        //activity is an outcome activity (does not have outbound connection)
        if (!flowchart.Connections.Any(c => c.Source.Activity == context.Activity)) return true;

        //activity has outbound connection
        return flowchart.Connections.Any(c => c.Source.Activity == context.Activity
                                              && c.Source.Port == portName.ToString());
    }
}
