// Stands in for Elsa 3 (Elsa.Workflows.Core): marks a flowchart activity that joins inbound branches.

namespace Elsa.Workflows.Activities.Flowchart.Contracts;

public interface IJoinNode
{
    ForkJoinMode Mode { get; }
}
