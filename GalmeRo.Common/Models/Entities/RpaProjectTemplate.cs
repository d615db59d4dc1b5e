/*
 * Describes a project template with its file versions, template type, access group, audit fields
 * and soft-delete flag; unlike RpaProject it has no private flag and no methods, so every change
 * goes through its setters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Attributes;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// Project template; its files are the <see cref="RpaProjectTemplateVersion"/> rows, one of them
/// active.
/// </summary>
[Permission(
    PermissionEnum.ProjectTemplateRead,
    PermissionEnum.ProjectTemplateCreate,
    PermissionEnum.ProjectTemplateUpdate,
    PermissionEnum.ProjectTemplateDelete)]
public class RpaProjectTemplate : IEntity, ILookupEntityNew, IRestrictedEntity, IAuditableEntity, ISoftDelete
{
    [Key]
    public long Id { get; set; }

    /// <summary>
    /// Each version's BaseEntityName reads this name to build its download file name.
    /// </summary>
    public string Name { get; set; }

    public string? Description { get; set; }

    public ProjectTemplateType TemplateType { get; set; }

    /// <summary>
    /// Null until a version has been made active.
    /// </summary>
    public long? ActiveVersionId { get; set; }
    public RpaProjectTemplateVersion? ActiveVersion { get; set; }

    public List<RpaProjectTemplateVersion> TemplateVersions { get; set; }

    public long? AccessGroupId { get; set; }
    /// <summary>
    /// AccessGroupId is the stored key; the AccessGroup navigation stays null unless it is loaded.
    /// </summary>
    public AccessGroup AccessGroup { get; set; }

    public DateTime CreatedOn { get; set; }
    public string CreatedBy { get; set; }
    public DateTime? ModifiedOn { get; set; }
    public string? ModifiedBy { get; set; }

    public bool IsDeleted { get; set; }

    /// <summary>
    /// Not stored, unlike IsDeleted; it holds only what a caller sets on this instance.
    /// </summary>
    [NotMapped]
    public DateTime? DeletedAt { get; set; }
}
