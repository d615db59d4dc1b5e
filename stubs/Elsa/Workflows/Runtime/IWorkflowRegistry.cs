// Stands in for Elsa 3 (Elsa.Workflows.Runtime): registers a workflow as a definition (see
// MemoryWorkflowDefinitionStore).

using Elsa.Workflows.Activities;

namespace Elsa.Workflows.Runtime;

public interface IWorkflowRegistry
{
    Task RegisterAsync(Workflow workflow, CancellationToken cancellationToken = default);
}
