// Stands in for Elsa 3 (Elsa.Workflows.Management): the store of workflow instances, and its in-memory
// implementation (Elsa's EF Core tables are not used: state lives as long as the process).

using System.Collections.Concurrent;
using Elsa.Workflows.Management.Entities;
using Elsa.Workflows.Management.Filters;

namespace Elsa.Workflows.Management;

public interface IWorkflowInstanceStore
{
    ValueTask<IEnumerable<WorkflowInstance>> FindManyAsync(WorkflowInstanceFilter filter, CancellationToken cancellationToken = default);

    /// <summary>
    /// Replaces the stored instance with the same id, if there is one.
    /// </summary>
    ValueTask UpdateAsync(WorkflowInstance instance, CancellationToken cancellationToken = default);

    /// <summary>
    /// Adds the instance, or replaces the stored one with the same id.
    /// </summary>
    ValueTask SaveAsync(WorkflowInstance instance, CancellationToken cancellationToken = default);
}

internal sealed class MemoryWorkflowInstanceStore : IWorkflowInstanceStore
{
    private readonly ConcurrentDictionary<string, WorkflowInstance> _instances = new();

    public ValueTask<IEnumerable<WorkflowInstance>> FindManyAsync(WorkflowInstanceFilter filter, CancellationToken cancellationToken = default) =>
        ValueTask.FromResult<IEnumerable<WorkflowInstance>>(_instances.Values.Where(filter.Matches).ToList());

    public ValueTask UpdateAsync(WorkflowInstance instance, CancellationToken cancellationToken = default)
    {
        if (_instances.ContainsKey(instance.Id))
            _instances[instance.Id] = instance;

        return default;
    }

    public ValueTask SaveAsync(WorkflowInstance instance, CancellationToken cancellationToken = default)
    {
        _instances[instance.Id] = instance;
        return default;
    }

    internal void Delete(WorkflowInstanceFilter filter)
    {
        foreach (var instance in _instances.Values.Where(filter.Matches).ToList())
            _instances.TryRemove(instance.Id, out _);
    }
}
