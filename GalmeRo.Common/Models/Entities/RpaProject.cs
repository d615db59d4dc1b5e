/*
 * Describes a project record with its versions, access settings, audit fields and soft-delete
 * flag; SetAccess is its one method and changes privacy and access group together.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Attributes;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// RPA project; its packages are the <see cref="RpaProjectVersion"/> rows, one of them active.
/// </summary>
[Permission(
    PermissionEnum.ProjectRead,
    PermissionEnum.ProjectCreate,
    PermissionEnum.ProjectUpdate,
    PermissionEnum.ProjectDelete)]
public class RpaProject : IEntity, ILookupEntityNew, IPrivateEntity, ISoftDelete
{
    [Key]
    public long Id { get; set; }

    /// <summary>
    /// MaxLength caps the name at 100 characters, both for the column and for validation.
    /// </summary>
    [MaxLength(100)]
    public string Name { get; set; }

    public string? Description { get; set; }

    /// <summary>
    /// Null until a version has been made active.
    /// </summary>
    public long? ActiveVersionId { get; set; }
    public RpaProjectVersion? ActiveVersion { get; set; }

    public List<RpaProjectVersion> ProjectVersions { get; set; }

    public bool IsPrivate { get; set; }

    public long? AccessGroupId { get; set; }
    public AccessGroup AccessGroup { get; set; }

    public DateTime CreatedOn { get; set; }
    public string CreatedBy { get; set; }
    public DateTime? ModifiedOn { get; set; }
    public string? ModifiedBy { get; set; }

    public bool IsDeleted { get; set; }

    /// <summary>
    /// Not mapped, so unlike IsDeleted the deletion time is never stored and is gone once the
    /// entity is reloaded.
    /// </summary>
    [NotMapped]
    public DateTime? DeletedAt { get; set; }

    /// <summary>
    /// Both values are overwritten together, so a null accessGroupId clears any earlier group
    /// instead of keeping it.
    /// </summary>
    public void SetAccess(bool isPrivate, long? accessGroupId)
    {
        IsPrivate = isPrivate;
        AccessGroupId = accessGroupId;
    }
}
