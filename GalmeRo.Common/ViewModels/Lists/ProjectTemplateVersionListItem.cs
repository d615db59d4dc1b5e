/*
 * Table row for the versions of one project template, copied from a
 * ProjectTemplateVersionViewModelTable. It mirrors the project version row, with FileName in place
 * of EntryPoint. The active flag and version label are declared neither filterable nor sortable.
 * Description and FileName carry the HiddenFirst and HiddenSecond responsive priorities.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.ViewModels.Lists;

[ColumnSettings(FilterElements.SearchTerm, isDefaultValue: true)]
public sealed class ProjectTemplateVersionListItem
{
    public ProjectTemplateVersionListItem()
    {
    }

    public ProjectTemplateVersionListItem(
        ProjectTemplateVersionViewModelTable projectVersionViewModelTable)
    {
        Id = projectVersionViewModelTable.Id;
        ActiveVersion = projectVersionViewModelTable.IsActive;
        Version = projectVersionViewModelTable.Version;
        // A null description becomes an empty string, so Description is never null after this
        // constructor. FileName and CreatedBy are copied unchanged and stay null if the source is
        // null.
        Description = projectVersionViewModelTable.Description ?? string.Empty;
        FileName = projectVersionViewModelTable.FileName;
        CreatedOn = projectVersionViewModelTable.CreatedOn;
        CreatedBy = projectVersionViewModelTable.CreatedBy;
    }
    
    [ColumnDefinition(Visible = false)]
    public long Id { get; set; }
    
    [ColumnDefinition]
    [ColumnSettings(isFilterable: false, sortable: false)]
    public bool ActiveVersion { get; set; }

    [ColumnDefinition]
    [ColumnSettings(isFilterable: false, sortable: false)]
    public string Version { get; set; }
    
    [ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenFirst)]
    public string Description { get; set; }
    
    [ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenSecond)]
    public string FileName { get; set; }
    
    [ColumnDefinition(Responsive = ColumnResponsivePriority.Default)]
    public DateTime CreatedOn { get; set; }
    
    [ColumnDefinition(Responsive = ColumnResponsivePriority.Default)]
    public string CreatedBy { get; set; }
    
    [ColumnDefinition(Width = 95, MinWidth = 95, HeaderSort = false, Frozen = true)]
    [ColumnSettings(isFilterable: true, sortable: true)]
    public string ServiceField { get; set; }
}
