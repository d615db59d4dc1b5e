using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Interfaces;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Core.Data.Serializers;
using GalmeRo.Workflows.Core.Models.Logs;

namespace GalmeRo.Workflows.Core.Data.Models;

/// <summary>
/// Journal row of one activity run inside a workflow instance. Payload holds the serialized
/// parameters the activity started with, Result the serialized results it ended with.
/// </summary>
public class WorkflowLog : IEntity
{
    /// <summary>
    /// Private constructor kept for Entity Framework materialisation.
    /// </summary>
    private WorkflowLog()
    {
    }

    public WorkflowLog(WorkflowLogModelStart model, DateTime startTime)
    {
        ActivityId = model.ActivityId;
        ActivityName = model.ActivityName;
        UniqueName = model.UniqueName;
        WorkflowSchemaId = model.WorkflowSchemaId;
        WorkflowInstanceId = model.WorkflowInstanceId;
        WorkflowName = model.WorkflowName;
        UserId = model.UserId;
        UserName = model.UserName;
        StartType = model.StartType;
        Payload = ActivityParametersSerializer.Serialize(model.Payload);
        Comment = model.Comment;
        StartTime = startTime;
    }

    [Key]
    public long Id { get; set; }

    public Guid ActivityId { get; set; }

    public string? ActivityName { get; set; }

    public string UniqueName { get; set; }

    public long WorkflowSchemaId { get; set; }

    public Guid WorkflowInstanceId { get; set; }

    public string? WorkflowName { get; set; }

    public string? UserId { get; set; }

    public string? UserName { get; set; }

    public WorkflowStartTypes StartType { get; set; }

    public DateTime StartTime { get; set; }

    public DateTime? EndTime { get; set; }

    public string? Payload { get; set; }

    public string? Result { get; set; }

    public string? Comment { get; set; }

    public void SetActivityEnd(DateTime endTime, List<ActivityResult> result, string comment)
    {
        EndTime = endTime;
        Result = ActivityResultSerializer.Serialize(result);
        Comment = comment;
    }

    /// <summary>
    /// Closes the entry with the error message as its comment.
    /// </summary>
    public void SetActivityError(DateTime endTime, string message)
    {
        EndTime = endTime;
        Comment = message;
    }
}
