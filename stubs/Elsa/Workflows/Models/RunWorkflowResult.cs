// Stands in for Elsa 3 (Elsa.Workflows.Core): what a run returns, and the incident an activity failure leaves.

using Elsa.Workflows.Activities;
using Elsa.Workflows.State;

namespace Elsa.Workflows.Models;

public sealed class RunWorkflowResult
{
    internal RunWorkflowResult(WorkflowState workflowState, Workflow workflow)
    {
        WorkflowState = workflowState;
        Workflow = workflow;
    }

    public WorkflowState WorkflowState { get; }

    public Workflow Workflow { get; }
}

/// <summary>
/// An exception an activity let escape; the run stops there.
/// </summary>
public sealed class ActivityIncident
{
    internal ActivityIncident(string activityId, Exception exception)
    {
        ActivityId = activityId;
        Exception = exception;
    }

    internal string ActivityId { get; }

    internal Exception Exception { get; }
}
