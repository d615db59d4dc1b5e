/*
 * Stores awaiting states of blocking activities. ActivityWrapper adds one keyed by instance and
 * activity ids and removes it when the awaiting completes.
 */
using GalmeRo.Workflows.Core.Models.State;

namespace GalmeRo.Workflows.Core.Workflows;

public interface IWorkflowAwaitingStateService
{
    Task<List<WorkflowAwaitingStateItem>> ListCurrentAwaitingStatesAsync(string? uniqueActivityName = null);

    Task AddAwaitingStateAsync(WorkflowAwaitingStateModelCreate model);

    Task RemoveAwaitingStateAsync(Guid workflowInstanceId, Guid activityId);

    Task CleanAllAwaitingStatesAsync();

    Task TryRemoveAllStatesBySchemaIdAsync(long workflowSchemaId);
}
