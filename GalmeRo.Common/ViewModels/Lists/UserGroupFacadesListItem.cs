/*
 * Table row for a user group, built from a UserGroupFacadesListItemModel plus a lookup from user
 * id to display name. The constructor replaces member and admin ids with names from that lookup.
 * Here the Actions column, rather than ServiceField, is the frozen narrow column. Because it is a
 * record, rows compare by value, but the List properties compare by reference.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.ViewModels.Lists;

[ColumnSettings(FilterElements.SearchTerm, isDefaultValue: true)]
public record UserGroupFacadesListItem
{
    public UserGroupFacadesListItem()
    {
    }

    public UserGroupFacadesListItem(UserGroupFacadesListItemModel model,
        IReadOnlyDictionary<string, string> users)
    {
        Id = model.Id;
        Name = model.Name;
        Description = model.Description;
        IsActiveDirectoryGroup = model.IsActiveDirectoryGroup;
        // Ids missing from the lookup are skipped: for ids a, b and c with only a and c known,
        // Users holds two names. Duplicate ids stay duplicated. UserIds must be non-null.
        Users = model.UserIds.Where(users.ContainsKey).Select(p => users[p]).ToList();
        // A null AdminsIds gives an empty list, so Admins is never null after this constructor.
        Admins = model.AdminsIds?.Where(users.ContainsKey).Select(p => users[p]).ToList() ?? new List<string>();
    }

    [ColumnDefinition(Visible = false)]
    public long Id { get; set; }

    [ColumnDefinition(Frozen = true)]
    [ColumnSettings(isFilterable: true, sortable: false)]
    public string Name { get; set; }

    [ColumnDefinition]
    [ColumnSettings(isFilterable: true, sortable: false)]
    public string Description { get; set; }

    [ColumnDefinition]
    [ColumnSettings(isFilterable: true, sortable: false)]
    public bool IsActiveDirectoryGroup { get; set; }
    
    [ColumnDefinition(HeaderSort = false)]
    [ColumnSettings(isFilterable: true, sortable: true)]
    public List<string> Users { get; set; }
    
    [ColumnDefinition(HeaderSort = false)]
    [ColumnSettings(isFilterable: true, sortable: true)]
    public List<string> Admins { get; set; }

    [ColumnDefinition(Width = 95, MinWidth = 95, HeaderSort = false, Frozen = true)]
    [ColumnSettings(isFilterable: true, sortable: true)]
    public string Actions { get; set; }
}

/// <summary>
/// Constructor input whose user and admin sequences hold ids, which the row maps to names.
/// </summary>
public class UserGroupFacadesListItemModel
{
    public long Id { get; set; }
    
    public string Name { get; set; }
    
    public string Description { get; set; }
    
    public bool IsActiveDirectoryGroup { get; set; }
    
    public IEnumerable<string> UserIds { get; set; }
    
    public IEnumerable<string> AdminsIds { get; set; }
}
