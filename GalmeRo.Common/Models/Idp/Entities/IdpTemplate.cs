using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Attributes;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Idp.Entities;

/// <summary>
/// A document recognition template: its samples and the OCR languages in their Order.
/// </summary>
[Permission(
    PermissionEnum.IdpTemplateRead,
    PermissionEnum.IdpTemplateCreate,
    PermissionEnum.IdpTemplateUpdate,
    PermissionEnum.IdpTemplateDelete)]
public class IdpTemplate : IEntity, IRestrictedEntity, IAuditableEntity
{
    [Key]
    public long Id { get; set; }

    public string Name { get; set; }

    public string? Description { get; set; }

    public List<IdpTemplateSample>? Samples { get; set; }

    public List<IdpTemplatesLanguage> TemplateLanguages { get; set; }

    public long? AccessGroupId { get; set; }
    public AccessGroup? AccessGroup { get; set; }

    public DateTime CreatedOn { get; set; }
    public string? CreatedBy { get; set; }
    public DateTime? ModifiedOn { get; set; }
    public string? ModifiedBy { get; set; }
}

/// <summary>
/// An OCR language of a template; Order 0 is the primary language.
/// </summary>
public class IdpTemplatesLanguage
{
    [Key]
    public long Id { get; set; }
    public long TemplateId { get; set; }
    public IdpTemplate Template { get; set; }
    public long LanguageOptionId { get; set; }
    public IdpLanguageOption LanguageOption { get; set; }
    public int Order { get; set; }
}
