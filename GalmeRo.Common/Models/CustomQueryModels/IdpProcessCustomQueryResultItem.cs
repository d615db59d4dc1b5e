/*
 * Result row for a custom IdpProcess query: name, process Guid, file counters by state and an
 * overall status.
 */
using System;
using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Attributes;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.CustomQueryModels;

[Permission(
    PermissionEnum.IdpProcessRead,
    PermissionEnum.IdpProcessCreate,
    PermissionEnum.IdpProcessUpdate,
    PermissionEnum.IdpProcessDelete)]
public class IdpProcessCustomQueryResultItem : IRestrictedEntity
{
    /// <summary>
    /// Marks Id as the key, so the row can be mapped as an entity keyed by Id.
    /// </summary>
    [Key]
    public long Id { get; init; }

    public Guid Guid { get; init; }

    public string Name { get; init; }

    /// <summary>
    /// The counters are init-only and fixed once the object is built, while the access group and
    /// timestamps stay settable.
    /// </summary>
    public int TotalFilesCount { get; init; }

    public int NewFilesCount { get; init; }

    public int FilesInWorkCount { get; init; }

    public int FilesCompletedCount { get; init; }

    public int FilesErrorCount { get; init; }

    public IdpProcessStatus Status { get; init; }

    public long? AccessGroupId { get; set; }

    public DateTime CreatedOn { get; set; }

    public DateTime? ModifiedOn { get; set; }
}
