using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Core.Activities;
using GalmeRo.Workflows.Core.Workflows;

namespace GalmeRo.Workflows.Core.Models.Workflow;

/// <summary>
/// Provides a model that used for workflow start
/// </summary>
public sealed class WorkflowStartModel
{
    #region Workflow properties

    /// <summary>
    /// Unique workflow schema's identifier (not nullable)
    /// </summary>
    public long SchemaId { get; set; }
    /// <summary>
    /// (Optional) Workflow instance's identifier. If null a new workflow instance will be generated.
    /// </summary>
    public Guid? InstanceId { get; set; }
    /// <summary>
    /// (Optional) The workflows's name
    /// </summary>
    public string? Name { get; set; }
    /// <summary>
    /// Start action type
    /// </summary>
    public WorkflowStartTypes StartType { get; set; }
    /// <summary>
    /// (Optional) User's identifier. Could be null if workflow was started by a system or by an anonymous user.
    /// </summary>
    public string? UserId { get; set; }
    /// <summary>
    /// (Optional) User's name Could be null if workflow was started by a system or by an anonymous user.
    /// </summary>
    public string? UserName { get; set; }

    #endregion

    #region Workflow schema properties

    /// <summary>
    /// Workflow schema activities
    /// </summary>
    public List<ActivityWrapper> Activities { get; set; } = [];
    /// <summary>
    /// Workflow schema connections
    /// </summary>
    public List<MasterActivityConnection> Connections { get; set; } = [];
    /// <summary>
    /// Workflow parameters
    /// </summary>
    public List<ActivityParameter> Parameters { get; set; } = [];

    #endregion
}
