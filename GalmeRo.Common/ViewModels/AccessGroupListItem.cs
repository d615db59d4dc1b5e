/*
 * Row model for the access group list. It is built either from a custom query result or from an id
 * with an optional name and description. Column attributes on each property set how the list
 * shows, sorts and edits that column, and the class-level setting attaches the search-term filter
 * element.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.ViewModels;

[ColumnSettings(FilterElements.SearchTerm, true, false, false)]
public sealed class AccessGroupListItem
{
    /// <summary>
    /// Copies the id, name, description and both timestamps. UserId, Groups and ServiceField are
    /// not set here and stay null.
    /// </summary>
    public AccessGroupListItem(AccessGroupCustomQueryResultItem item)
    {
        Id = item.Id;
        Name = item.Name;
        Description = item.Description;
        CreatedOn = item.CreatedOn;
        ModifiedOn = item.ModifiedOn;
    }

    /// <summary>
    /// CreatedOn stays at the DateTime default and ModifiedOn stays null.
    /// </summary>
    public AccessGroupListItem(long id, string name = null, string description = null)
    {
        Id = id;
        Name = name;
        Description = description;
    }

    [ColumnDefinition(Visible = false)]
    public long Id { get; set; }

    [ColumnDefinition(HeaderSort = true, Frozen = true)]
    [ColumnSettings(editable: true)]
    public string Name { get; set; }

    [ColumnDefinition(HeaderSort = true)]
    [ColumnSettings(editable: true)]
    public string Description { get; set; }

    [ColumnDefinition(Visible = false)]
    public string UserId { get; set; }

    [ColumnDefinition(Visible = false)]
    public string Groups { get; set; }

    [ColumnDefinition(HeaderSort = true)]
    public DateTime CreatedOn { get; set; }

    [ColumnDefinition(HeaderSort = true)]
    public DateTime? ModifiedOn { get; set; }

    /// <summary>
    /// ServiceField is a fixed, frozen, locked column 95 wide. Neither constructor gives it a
    /// value.
    /// </summary>
    [ColumnDefinition(Width = 95, MinWidth = 95, HeaderSort = false, Frozen = true)]
    [ColumnSettings(editable: true, locked: true)]
    public string ServiceField { get; set; }
}
