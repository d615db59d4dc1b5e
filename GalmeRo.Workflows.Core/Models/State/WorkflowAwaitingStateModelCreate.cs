namespace GalmeRo.Workflows.Core.Models.State;

/// <summary>
/// Provides a model that contains a workflow awaiting state
/// </summary>
public sealed record WorkflowAwaitingStateModelCreate : WorkflowAwaitingStateModel;
