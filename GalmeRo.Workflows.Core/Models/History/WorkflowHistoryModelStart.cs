using GalmeRo.Workflows.Contracts.Models;

namespace GalmeRo.Workflows.Core.Models.History;

/// <summary>
/// Provides a model for log generation about workflows starting
/// </summary>
public sealed class WorkflowHistoryModelStart
{
    #region Workflow properties

    /// <summary>
    /// Workflow schema's identifier
    /// </summary>
    public long SchemaId { get; set; }
    /// <summary>
    /// Workflow instance's identifier
    /// </summary>
    public Guid InstanceId { get; set; }

    #endregion

    #region Additional properties

    /// <summary>
    /// Start action type
    /// </summary>
    public WorkflowStartTypes StartType { get; set; }
    /// <summary>
    /// (Optional) workflow's comment
    /// </summary>
    public string? Comment { get; set; }

    #endregion
}
