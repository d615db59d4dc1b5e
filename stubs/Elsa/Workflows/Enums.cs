// Stands in for Elsa 3 (Elsa.Workflows.Core): the status enums and the join mode GalmeRo.Workflows.Elsa names.

namespace Elsa.Workflows;

public enum WorkflowStatus
{
    /// <summary>
    /// Still running, or suspended on a bookmark until it is resumed.
    /// </summary>
    Running,

    Finished
}

public enum WorkflowSubStatus
{
    Cancelled
}

/// <summary>
/// How a join node (<see cref="Elsa.Workflows.Activities.Flowchart.Contracts.IJoinNode"/>) treats its inbound branches.
/// </summary>
public enum ForkJoinMode
{
    /// <summary>
    /// Runs on the first arriving branch and cancels the work still pending on the other inbound branches.
    /// </summary>
    WaitAny,

    /// <summary>
    /// Runs once every inbound branch has arrived or can no longer arrive.
    /// </summary>
    WaitAll
}
