/*
 * Builds the table row for a project template list from a custom query result, in the same shape
 * as the project row. It adds a ProjectTemplateType column with its own filter element.
 * Active-version fields are wrapped in an ActualVersionItem and access-group fields in an
 * AccessGroupInfo. Column attributes set widths, freezing and responsive hiding priority.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.ViewModels.Lists;

[ColumnSettings(FilterElements.SearchTerm, isDefaultValue: true)]
public sealed class ProjectTemplateListItem
{
    public ProjectTemplateListItem()
    {
    }

    public ProjectTemplateListItem(ProjectTemplateCustomQueryResultItem template)
    {
        Id = template.Id;
        Name = template.Name;
        Description = template.Description;
        // ActualVersion is never null after this constructor, even for a template with no active
        // version.
        ActualVersion = new ActualVersionItem(template.ActiveVersionNum, template.ActiveVersionCreatedAt);
        // A template without an access group gets a placeholder with id 0 and an empty name rather
        // than null, so AccessGroup is never null after this constructor. The cast to long only
        // runs once null has been ruled out.
        AccessGroup = template.AccessGroupId is null 
            ? new AccessGroupInfo(0, string.Empty) 
            : new AccessGroupInfo((long)template.AccessGroupId, template.AccessGroupName);
        Author = template.AuthorName;
        ProjectTemplateType = template.ProjectTemplateType;
        CreatedOn = template.CreatedOn;
        ModifiedOn = template.ModifiedOn;
    }

    [ColumnDefinition(Visible = false)]
    public long Id { get; set; }

    [ColumnDefinition(Frozen = true)]
    [ColumnSettings(isFilterable: false, sortable: false, HidingDisabled = true)]
    public string Name { get; set; }

    [ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenFirst)]
    public string Description { get; set; }

    /// <summary>
    /// Declares its own filter element, so the list can be filtered by template type.
    /// </summary>
    [ColumnDefinition]
    [ColumnSettings(FilterElements.ProjectTemplateType)]
    public ProjectTemplateType ProjectTemplateType { get; set; }

    [ColumnDefinition(Width = 170, MinWidth = 170)]
    public ActualVersionItem ActualVersion { get; set; }

    [ColumnDefinition(Width = 150, MinWidth = 150, Responsive = ColumnResponsivePriority.HiddenSecond)]
    [ColumnSettings(filterElement: FilterElements.AccessGroup)]
    public AccessGroupInfo AccessGroup { get; set; }
    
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
