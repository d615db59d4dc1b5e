/*
 * Project template result row that mirrors the project row, without IsPrivate and with an added
 * ProjectTemplateType column. It implements IRestrictedEntity and declares the template read,
 * create, update and delete permissions.
 */
using GalmeRo.Common.Enums;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Attributes;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.Interfaces;
using GalmeRo.Common.ViewModels;

namespace GalmeRo.Common.Models.CustomQueryModels;

[Permission(
	PermissionEnum.ProjectTemplateRead,
	PermissionEnum.ProjectTemplateCreate,
	PermissionEnum.ProjectTemplateUpdate,
	PermissionEnum.ProjectTemplateDelete)]
public sealed class ProjectTemplateCustomQueryResultItem : IRestrictedEntity
{
    public long Id { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public long? ActiveVersionId { get; set; }

    public string ActiveVersionNum { get; set; }

    public DateTime? ActiveVersionCreatedAt { get; set; }

    public string AuthorId { get; set; }

    public string AuthorName { get; set; }

    /// <summary>
    /// This is the only property given column settings, and they are tied to the
    /// ProjectTemplateType filter element.
    /// </summary>
    [ColumnDefinition]
    [ColumnSettings(FilterElements.ProjectTemplateType, true, false, false)]
    public ProjectTemplateType ProjectTemplateType { get; set; }

    public long? AccessGroupId { get; set; }

    public string AccessGroupName { get; set; }

    /// <summary>
    /// As in the project row, only the two date columns allow header sorting.
    /// </summary>
    [ColumnDefinition(HeaderSort = true)]
    public DateTime CreatedOn { get; set; }

    [ColumnDefinition(HeaderSort = true)]
    public DateTime? ModifiedOn { get; set; }
}
