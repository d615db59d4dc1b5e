namespace GalmeRo.Workflows.Core.Models.State;

/// <summary>
/// Provides a model that contains a workflow awaiting state
/// </summary>
public record WorkflowAwaitingStateModel
{
    #region Properties

    /// <summary>
    /// The workflow schema's identifier
    /// </summary>
    public long WorkflowSchemaId { get; set; } = 0;
    /// <summary>
    /// The workflow instance's identifier
    /// </summary>
    public Guid WorkflowInstanceId { get; set; } = Guid.Empty;
    /// <summary>
    /// The activity's identifier
    /// </summary>
    public Guid? ActivityId { get; set; } = null;
    /// <summary>
    /// The activity's unique name
    /// </summary>
    public string UniqueName { get; set; }
    /// <summary>
    /// Serialized payload which contains all parameters during this stage
    /// </summary>
    public string Payload { get; set; }

    #endregion
}
