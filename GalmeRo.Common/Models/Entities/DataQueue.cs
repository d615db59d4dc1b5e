/*
 * Defines a data queue: a uniquely named container of DataQueueItem rows with processing and
 * execution limits, retry settings, a uniqueness strategy and an optional total SLA. Access is
 * governed by the listed read, create, update and delete permissions and by an optional access
 * group, and the audit fields record who created and changed it.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Attributes;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

[Permission(PermissionEnum.DataQueueRead, PermissionEnum.DataQueueCreate, PermissionEnum.DataQueueUpdate, PermissionEnum.DataQueueDelete)]
[Index(nameof(Name), IsUnique = true)]
public class DataQueue : IEntity, IRestrictedEntity, ILookupEntityNew, IAuditableEntity
{
    [Key]
    public long Id { get; set; }

    /// <summary>
    /// The unique index on Name means two queues cannot share a name; it is limited to 100
    /// characters.
    /// </summary>
    [MaxLength(100)]
    public string Name { get; set; }

    public string? Description { get; set; }
    public int MaxProcessingTime { get; set; }
    public int MaxExecutionTime { get; set; }
    public bool UseRetries { get; set; }
    public int MaxRetries { get; set; }
    public int RetryDelay { get; set; }
    public bool PutRetriedElementsAtTheEnd { get; set; }
    public bool UseUniqueStrategy { get; set; }
    /// <summary>
    /// The statuses are kept as a single string, not as a list.
    /// </summary>
    public string UniqueStatuses { get; set; }
    public QueueItemErrorType? FailedQueueItemErrorType { get; set; }
    public int? SlaTotal { get; set; }
    public List<DataQueueItem> Items { get; set; }
    public long? AccessGroupId { get; set; }
    public AccessGroup AccessGroup { get; set; }
    public DateTime CreatedOn { get; set; }
    public string CreatedBy { get; set; }
    public DateTime? ModifiedOn { get; set; }
    public string? ModifiedBy { get; set; }
}
