/*
 * Builds the table row for a project list from a custom query result. The active-version fields
 * are folded into an ActualVersionItem and the access-group fields into an AccessGroupInfo. Column
 * attributes on each property set width, freezing, responsive hiding priority and filter element.
 * The parameterless constructor leaves every property at its default, so a row can also be filled
 * property by property.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.ViewModels.Lists;

[ColumnSettings(FilterElements.SearchTerm, isDefaultValue: true)]
public sealed class ProjectListItem
{
    public ProjectListItem()
    {
    }

    /// <summary>
    /// Copies the query row field by field. Author's empty-string initializer runs first, and
    /// AuthorName then overwrites it, so the empty default only survives the parameterless
    /// constructor.
    /// </summary>
    public ProjectListItem(ProjectCustomQueryResultItem project)
    {
        Id = project.Id;
        Name = project.Name;
        Description = project.Description;
        // A version item is created whether or not the project has an active version, so
        // ActualVersion is never null after this constructor.
        ActualVersion = new ActualVersionItem(project.ActiveVersionNum, project.ActiveVersionCreatedAt);
        // A missing access group id leaves AccessGroup null here, while the template and scheduler
        // rows build a placeholder with id 0 instead.
        AccessGroup = project.AccessGroupId != null
            ? new AccessGroupInfo(project.AccessGroupId.Value, project.AccessGroupName)
            : null;
        IsPrivate = project.IsPrivate;
        Author = project.AuthorName;
        CreatedOn = project.CreatedOn;
        ModifiedOn = project.ModifiedOn;
    }

    [ColumnDefinition(Visible = false)]
    public long Id { get; set; }
    
    [ColumnDefinition(Frozen = true)]
    [ColumnSettings(isFilterable: false, sortable: false, HidingDisabled = true)]
    public string Name { get; set; }

    [ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenFirst)]
    public string Description { get; set; }

    [ColumnDefinition(Width = 170, MinWidth = 170)]
    public ActualVersionItem ActualVersion { get; set; }

    [ColumnDefinition(Width = 150, MinWidth = 150, Responsive = ColumnResponsivePriority.HiddenSecond)]
    [ColumnSettings(filterElement: FilterElements.AccessGroup)]
    public AccessGroupInfo AccessGroup { get; set; }

    [ColumnDefinition(Visible = false)]
    [ColumnSettings(FilterElements.IsPrivate, isFilterable: true, sortable: true, hasValueFilter: true)]
    public bool IsPrivate { get; set; }
    
    [ColumnDefinition(Width = 150, MinWidth = 150, Responsive = ColumnResponsivePriority.Default)]
    [ColumnSettings(FilterElements.UserModel)]
    public string Author { get; set; } = string.Empty;

    [ColumnDefinition(Width = 150)]
    public DateTime CreatedOn { get; set; }

    [ColumnDefinition(Width = 150)]
    public DateTime? ModifiedOn { get; set; }
    
    [ColumnDefinition(Width = 100, MinWidth = 100, HeaderSort = false, Frozen = true)]
    [ColumnSettings(isFilterable: true, sortable: true)]
    public string ServiceField { get; set; }
}

/// <summary>
/// Pairs a version label with its creation time for the project and project template rows. The date
/// is nullable and is copied as given.
/// </summary>
public sealed class ActualVersionItem
{
    public ActualVersionItem()
    {
    }

    public ActualVersionItem(string actualVersion, DateTime? actualVersionCreationDate)
    {
        ActualVersion = actualVersion;
        ActualVersionCreationDate = actualVersionCreationDate;
    }

    public string ActualVersion { get; set; }

    public DateTime? ActualVersionCreationDate { get; set; }
}
