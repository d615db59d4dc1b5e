// Stands in for Elsa 3 (Elsa.Workflows.Management): a stored workflow instance (held in memory).

using Elsa.Workflows.State;

namespace Elsa.Workflows.Management.Entities;

public sealed class WorkflowInstance
{
    internal WorkflowInstance(WorkflowState workflowState)
    {
        WorkflowState = workflowState;
        Id = workflowState.Id;
        DefinitionVersionId = workflowState.DefinitionVersionId;
    }

    /// <summary>
    /// Id is public and settable in Elsa; here it is internal.
    /// </summary>
    internal string Id { get; }

    public string DefinitionVersionId { get; }

    public WorkflowState WorkflowState { get; }

    public WorkflowStatus Status { get; set; }

    public WorkflowSubStatus? SubStatus { get; set; }

    public DateTimeOffset UpdatedAt { get; set; }

    public DateTimeOffset? FinishedAt { get; set; }
}
