// Stands in for Elsa 3 (Elsa.Workflows.Core): a registered workflow and its identity.

using Elsa.Workflows.Activities;

namespace Elsa.Workflows.Models;

public sealed class WorkflowGraph
{
    internal WorkflowGraph(Workflow workflow)
    {
        Workflow = workflow;
    }

    public Workflow Workflow { get; }
}

public sealed class WorkflowIdentity
{
    internal WorkflowIdentity(string definitionId, string id)
    {
        DefinitionId = definitionId;
        Id = id;
    }

    public string DefinitionId { get; }

    /// <summary>
    /// The id of this definition version; instances refer to it.
    /// </summary>
    internal string Id { get; }
}
