// Stands in for Elsa 3 (Elsa.Workflows.Management): saves a workflow state as a stored instance, and
// deletes instances.

using Elsa.Common;
using Elsa.Workflows.Management.Entities;
using Elsa.Workflows.Management.Filters;
using Elsa.Workflows.State;

namespace Elsa.Workflows.Management;

public interface IWorkflowInstanceManager
{
    Task SaveAsync(WorkflowState workflowState, CancellationToken cancellationToken = default);

    Task DeleteAsync(WorkflowInstanceFilter filter, CancellationToken cancellationToken = default);
}

internal sealed class WorkflowInstanceManager : IWorkflowInstanceManager
{
    private readonly MemoryWorkflowInstanceStore _store;
    private readonly ISystemClock _systemClock;

    public WorkflowInstanceManager(MemoryWorkflowInstanceStore store, ISystemClock systemClock)
    {
        _store = store;
        _systemClock = systemClock;
    }

    public async Task SaveAsync(WorkflowState workflowState, CancellationToken cancellationToken = default)
    {
        var now = _systemClock.UtcNow;
        // Unlike Elsa, which also copies the state's sub-status, this stub leaves SubStatus null
        // on every saved instance.
        var instance = new WorkflowInstance(workflowState)
        {
            Status = workflowState.Status,
            UpdatedAt = now,
            FinishedAt = workflowState.Status == WorkflowStatus.Finished ? now : null
        };

        await _store.SaveAsync(instance, cancellationToken);
    }

    public Task DeleteAsync(WorkflowInstanceFilter filter, CancellationToken cancellationToken = default)
    {
        _store.Delete(filter);
        return Task.CompletedTask;
    }
}
