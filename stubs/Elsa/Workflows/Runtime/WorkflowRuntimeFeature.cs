// Stands in for Elsa 3 (Elsa.Workflows.Runtime): the runtime module's configuration; the stand-in runs
// workflows in-process with state in memory, so there is nothing to set.

namespace Elsa.Workflows.Runtime;

public sealed class WorkflowRuntimeFeature
{
    internal WorkflowRuntimeFeature()
    {
    }
}
