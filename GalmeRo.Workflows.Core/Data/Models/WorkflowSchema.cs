using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Attributes;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Interfaces;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Schemas;
using GalmeRo.Workflows.Core.Data.Serializers;

namespace GalmeRo.Workflows.Core.Data.Models;

/// <summary>
/// A stored workflow schema. Schema holds the serialized activity sequence; a null Version marks a
/// schema saved in the 3.0 format, which the migrator still has to convert. Deletion is soft.
/// </summary>
[Permission(
    PermissionEnum.WorkflowRead,
    PermissionEnum.WorkflowCreate,
    PermissionEnum.WorkflowUpdate,
    PermissionEnum.WorkflowDelete)]
[Index(nameof(IsDeleted))]
public class WorkflowSchema : IEntity, ILookupEntityNew, IRestrictedEntity, IAuditableEntity, ISoftDelete
{
    /// <summary>
    /// Format version written with every schema saved through this entity.
    /// </summary>
    private const string CURRENT_VERSION = "3.2";

    /// <summary>
    /// Private constructor kept for Entity Framework materialisation.
    /// </summary>
    private WorkflowSchema()
    {
    }

    public WorkflowSchema(WorkflowSchemaModelCreate model)
    {
        Name = model.Name;
        Description = model.Description;
        AccessGroupId = model.AccessGroupId;
        LastStatus = model.LastStatus;
        Schema = WorkflowSchemaSerializer.Serialize(model.ActivitySequence);
        Version = CURRENT_VERSION;
    }

    [Key]
    public long Id { get; set; }

    public string Name { get; set; }

    public string? Description { get; set; }

    public string? Schema { get; set; }

    [MaxLength(50)]
    public string? Version { get; set; }

    public WorkflowStatuses LastStatus { get; set; }

    public Guid? LastInstanceId { get; set; }

    public DateTime? LastStartTime { get; set; }

    public DateTime? LastEndTime { get; set; }

    public long? AccessGroupId { get; set; }
    public AccessGroup? AccessGroup { get; set; }

    public List<WorkflowParameterSourceReference> WorkflowParameterSourceReferences { get; set; } = [];

    public DateTime CreatedOn { get; set; }
    public string? CreatedBy { get; set; }
    public DateTime? ModifiedOn { get; set; }
    public string? ModifiedBy { get; set; }

    public bool IsDeleted { get; set; }
    public DateTime? DeletedAt { get; set; }

    /// <summary>
    /// Takes the editable fields and the activity sequence of the model; the last run state is
    /// left as stored.
    /// </summary>
    public void Update(WorkflowSchemaModelUpdate model)
    {
        Name = model.Name;
        Description = model.Description;
        AccessGroupId = model.AccessGroupId;
        Schema = WorkflowSchemaSerializer.Serialize(model.ActivitySequence);
        Version = CURRENT_VERSION;
    }

    /// <summary>
    /// Records the state of the latest run: a start time opens a new run, an end time closes it.
    /// </summary>
    public void SetLastStatus(Guid instanceId, WorkflowStatuses status, DateTime? startTime = null, DateTime? endTime = null)
    {
        LastInstanceId = instanceId;
        LastStatus = status;

        if (startTime.HasValue)
        {
            LastStartTime = startTime;
            LastEndTime = null;
        }

        if (endTime.HasValue)
        {
            LastEndTime = endTime;
        }
    }
}
