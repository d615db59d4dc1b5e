using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Parameters;

namespace GalmeRo.Workflows.Core.Models.Logs;

/// <summary>
/// Provides a model for log generation about workflows starting
/// </summary>
public sealed class WorkflowLogModelStart
{
    #region Activity properties

    /// <summary>
    /// Activity's instance identifier
    /// </summary>
    public Guid ActivityId { get; set; }
    /// <summary>
    /// Activity's instance name
    /// </summary>
    public string ActivityName { get; set; }
    /// <summary>
    /// Activity's instance unique name. According to the unique name algorithm, it contains execution output and optionally result code.
    /// </summary>
    public string UniqueName { get; set; }

    #endregion

    #region Workflow properties

    /// <summary>
    /// Workflow schema's identifier
    /// </summary>
    public long WorkflowSchemaId { get; set; } = 0;
    /// <summary>
    /// Workflow instance's identifier
    /// </summary>
    public Guid WorkflowInstanceId { get; set; }
    /// <summary>
    /// Workflow's name
    /// </summary>
    public string WorkflowName { get; set; }
    /// <summary>
    /// User's identifier
    /// </summary>
    public string? UserId { get; set; }
    /// <summary>
    /// User's name
    /// </summary>
    public string? UserName { get; set; }
    /// <summary>
    /// Start action type
    /// </summary>
    public WorkflowStartTypes StartType { get; set; }

    #endregion

    #region Additional properties

    /// <summary>
    /// List of the parameters which are generated on the activity instance level
    /// </summary>
    public List<ActivityParameter> Payload { get; set; } = [];
    /// <summary>
    /// (Optionally) workflow's comment
    /// </summary>
    public string? Comment { get; set; }

    #endregion
}
