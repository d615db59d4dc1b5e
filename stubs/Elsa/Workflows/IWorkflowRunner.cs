// Stands in for Elsa 3 (Elsa.Workflows.Core): the runner interface GalmeRo.Workflows.Elsa calls.

using Elsa.Workflows.Activities;
using Elsa.Workflows.Models;

namespace Elsa.Workflows;

public interface IWorkflowRunner
{
    /// <summary>
    /// Runs a new instance of the workflow from its flowchart's Start until it finishes or waits on bookmarks.
    /// </summary>
    Task<RunWorkflowResult> RunAsync(Workflow workflow, RunWorkflowOptions? options = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// Runs what is scheduled in a restored context (a resumed bookmark) until it finishes or waits again.
    /// </summary>
    Task<RunWorkflowResult> RunAsync(WorkflowExecutionContext workflowExecutionContext);
}

/// <summary>
/// Options of a run; the stand-in reads none.
/// </summary>
public sealed class RunWorkflowOptions
{
}
