/*
 * Holds one activity's state within a workflow run: its schema and instance, the starting user and
 * start type, the activity's identity and status, and its parameters and results; strings and
 * lists default to empty, not null.
 */
using GalmeRo.Workflows.Contracts.Models.Parameters;

namespace GalmeRo.Workflows.Contracts.Models;

/// <summary>
/// Activity State data model
/// </summary>
public sealed record ActivityStateModel
{
    public long WorkflowSchemaId { get; set; }
    public Guid WorkflowInstanceId { get; set; }
    public string WorkflowSchemaName { get; set; } = string.Empty;
    public string UserId { get; set; } = string.Empty;
    public string UserName { get; set; } = string.Empty;
    public WorkflowStartTypes StartType { get; set; }
    
    public Guid ActivityId { get; set; }
    public string ActivityName { get; set; } = string.Empty;
    public ActivityStatuses ActivityStatus { get; set; }

    public string UniqueName { get; set; } = string.Empty;
    public string Message { get; set; } = string.Empty;
    public bool IsCurrent { get; set; }

    /// <summary>
    /// Record equality compares Parameters and Results by list reference, so two states holding
    /// equal items in separate lists are unequal.
    /// </summary>
    public List<ActivityParameter> Parameters { get; set; } = [];
    public List<ActivityResult> Results { get; set; } = [];
}
