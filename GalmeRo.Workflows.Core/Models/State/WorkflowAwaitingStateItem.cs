namespace GalmeRo.Workflows.Core.Models.State;

/// <summary>
/// Provide a model that contains a workflow awaiting state
/// </summary>
public sealed record WorkflowAwaitingStateItem : WorkflowAwaitingStateModel
{
    #region Properties

    /// <summary>
    /// The workflow awaiting state's identifier
    /// </summary>
    public long Id { get; set; } = 0;

    #endregion
}
