// Stands in for Elsa 3 (Elsa.Workflows.Core): a workflow around its root activity (here a flowchart).
// Each Workflow gets its own identity, so every translated run registers as its own definition.

using Elsa.Workflows.Models;

namespace Elsa.Workflows.Activities;

public sealed class Workflow
{
    public Workflow(IActivity root)
    {
        Root = root;
        Identity = new WorkflowIdentity(Guid.NewGuid().ToString(), Guid.NewGuid().ToString());
    }

    public IActivity Root { get; }

    public WorkflowIdentity Identity { get; }
}
