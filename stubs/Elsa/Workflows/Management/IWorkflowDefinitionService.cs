// Stands in for Elsa 3 (Elsa.Workflows.Management, Elsa.Workflows.Runtime): the workflow definitions a
// suspended instance is resumed over, kept in memory by version id.

using System.Collections.Concurrent;
using Elsa.Workflows.Activities;
using Elsa.Workflows.Models;
using Elsa.Workflows.Runtime;

namespace Elsa.Workflows.Management;

public interface IWorkflowDefinitionService
{
    Task<WorkflowGraph?> FindWorkflowGraphAsync(string definitionVersionId, CancellationToken cancellationToken = default);
}

public interface IWorkflowDefinitionManager
{
    Task DeleteByDefinitionIdAsync(string definitionId, CancellationToken cancellationToken = default);
}

internal sealed class MemoryWorkflowDefinitionStore : IWorkflowRegistry, IWorkflowDefinitionService, IWorkflowDefinitionManager
{
    private readonly ConcurrentDictionary<string, Workflow> _workflows = new();

    /// <summary>
    /// Elsa stores a workflow definition; this stub keeps the Workflow object itself and replaces
    /// any entry with the same version id.
    /// </summary>
    public Task RegisterAsync(Workflow workflow, CancellationToken cancellationToken = default)
    {
        _workflows[workflow.Identity.Id] = workflow;
        return Task.CompletedTask;
    }

    public Task<WorkflowGraph?> FindWorkflowGraphAsync(string definitionVersionId, CancellationToken cancellationToken = default) =>
        Task.FromResult(_workflows.TryGetValue(definitionVersionId, out var workflow) ? new WorkflowGraph(workflow) : null);

    public Task DeleteByDefinitionIdAsync(string definitionId, CancellationToken cancellationToken = default)
    {
        foreach (var workflow in _workflows.Values.Where(x => x.Identity.DefinitionId == definitionId).ToList())
            _workflows.TryRemove(workflow.Identity.Id, out _);

        return Task.CompletedTask;
    }
}
