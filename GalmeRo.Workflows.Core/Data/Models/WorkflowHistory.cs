using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Interfaces;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Core.Models.History;

namespace GalmeRo.Workflows.Core.Data.Models;

/// <summary>
/// One run of a workflow schema: opened when the instance starts, closed with its final status.
/// </summary>
public class WorkflowHistory : IEntity
{
    /// <summary>
    /// Private constructor kept for Entity Framework materialisation.
    /// </summary>
    private WorkflowHistory()
    {
    }

    public WorkflowHistory(DateTime now, WorkflowHistoryModelStart model)
    {
        WorkflowSchemaId = model.SchemaId;
        WorkflowInstanceId = model.InstanceId;
        StartType = model.StartType;
        Comment = model.Comment;
        StartTime = now;
        Status = WorkflowStatuses.InProgress;
    }

    [Key]
    public long Id { get; set; }

    public long WorkflowSchemaId { get; set; }

    public Guid WorkflowInstanceId { get; set; }

    public WorkflowStartTypes StartType { get; set; }

    public WorkflowStatuses Status { get; set; }

    public DateTime StartTime { get; set; }

    public DateTime? EndTime { get; set; }

    public string? Comment { get; set; }

    public void SetWorkflowEnd(DateTime endTime, WorkflowStatuses status, string comment)
    {
        EndTime = endTime;
        Status = status;
        Comment = comment;
    }

    /// <summary>
    /// Closes the run as failed with the error message as its comment.
    /// </summary>
    public void SetWorkflowError(DateTime endTime, string message)
    {
        EndTime = endTime;
        Status = WorkflowStatuses.Failed;
        Comment = message;
    }
}
