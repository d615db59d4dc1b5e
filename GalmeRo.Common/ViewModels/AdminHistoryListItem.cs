/*
 * Row model for the admin history list, with one row per recorded action. The user's display name
 * is passed in separately because the history entity supplies only the user id.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.ViewModels;

public sealed class AdminHistoryListItem
{
    /// <summary>
    /// Leaves every field at its default, with the strings null.
    /// </summary>
    public AdminHistoryListItem()
    {
        
    }

    [ColumnDefinition(Visible = false)]
    public long Id { get; set; }

    [ColumnDefinition(Visible = false)]
    [ColumnSettings(editable: true)]
    public Guid UserId { get; set; }

    [ColumnDefinition(Visible = true, HeaderSort = false)]
    [ColumnSettings(editable: true)]
    public string Name { get; set; }

    [ColumnDefinition(HeaderSort = true)]
    [ColumnSettings(editable: true)]
    public DateTime ActionTime { get; set; }

    [ColumnDefinition]
    [ColumnSettings(FilterElements.UserStatus, true, false, false)]
    public string Status { get; set; }

    [ColumnDefinition(HeaderSort = true)]
    [ColumnSettings(editable: true)]
    public string Comment { get; set; }

    /// <summary>
    /// The entity's Status is a bool. true maps to UserStatus value 1 and false to 0, and ToString
    /// stores that member's name, or the bare digit if the enum has no member for the value.
    /// </summary>
    public AdminHistoryListItem(AdminHistory adminHistory, string name)
    {
        Id = adminHistory.Id;
        UserId = adminHistory.UserId;
        Name = name;
        ActionTime = adminHistory.ActionTime;
        Status = ((UserStatus)(adminHistory.Status ? 1 : 0)).ToString();
        Comment = adminHistory.Comment;
    }
}
