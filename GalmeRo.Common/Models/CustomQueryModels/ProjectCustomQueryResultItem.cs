/*
 * Project result row that flattens the active version, author and access group into scalar
 * columns. It implements IRestrictedEntity and declares the project read, create, update and
 * delete permissions through its Permission attribute.
 */
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Attributes;
using GalmeRo.Common.Models.Interfaces;
using GalmeRo.Common.ViewModels;

namespace GalmeRo.Common.Models.CustomQueryModels;

[Permission(
	PermissionEnum.ProjectRead,
	PermissionEnum.ProjectCreate,
	PermissionEnum.ProjectUpdate,
	PermissionEnum.ProjectDelete)]
public sealed class ProjectCustomQueryResultItem : IRestrictedEntity
{
    public long Id { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public long? ActiveVersionId { get; set; }

    public string ActiveVersionNum { get; set; }

    public DateTime? ActiveVersionCreatedAt { get; set; }

    public string AuthorId { get; set; }

    public string AuthorName { get; set; }

    public long? AccessGroupId { get; set; }

    public string AccessGroupName { get; set; }

    public bool IsPrivate { get; set; }

    /// <summary>
    /// CreatedOn and ModifiedOn are the only properties in this row marked for header sorting.
    /// </summary>
    [ColumnDefinition(HeaderSort = true)]
    public DateTime CreatedOn { get; set; }

    [ColumnDefinition(HeaderSort = true)]
    public DateTime? ModifiedOn { get; set; }
}
