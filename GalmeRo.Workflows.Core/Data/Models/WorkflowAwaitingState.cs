using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Interfaces;
using GalmeRo.Workflows.Core.Models.State;

namespace GalmeRo.Workflows.Core.Data.Models;

/// <summary>
/// An activity of a running instance that waits for outside input. Payload holds its serialized
/// parameters, secure values already encrypted.
/// </summary>
public class WorkflowAwaitingState : IEntity
{
    /// <summary>
    /// Private constructor kept for Entity Framework materialisation.
    /// </summary>
    private WorkflowAwaitingState()
    {
    }

    public WorkflowAwaitingState(WorkflowAwaitingStateModelCreate model, DateTime creationTime)
    {
        WorkflowSchemaId = model.WorkflowSchemaId;
        WorkflowInstanceId = model.WorkflowInstanceId;
        ActivityId = model.ActivityId;
        UniqueActivityName = model.UniqueName;
        Payload = model.Payload;
        CreationTime = creationTime;
    }

    [Key]
    public long Id { get; set; }

    public long WorkflowSchemaId { get; set; }

    public Guid WorkflowInstanceId { get; set; }

    public Guid? ActivityId { get; set; }

    public string UniqueActivityName { get; set; }

    public string? Payload { get; set; }

    public DateTime CreationTime { get; set; }
}
