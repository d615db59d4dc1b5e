// Stands in for Elsa 3 (Elsa.Workflows.Core): names the outcomes a flowchart activity can report.

namespace Elsa.Workflows.Activities.Flowchart.Attributes;

[AttributeUsage(AttributeTargets.Class)]
public sealed class FlowNodeAttribute : Attribute
{
    public FlowNodeAttribute(params string[] outcomes)
    {
        Outcomes = outcomes;
    }

    public string[] Outcomes { get; }
}
