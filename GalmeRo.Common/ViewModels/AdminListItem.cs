/*
 * Row models for the admin user list. AdminListItem holds one user with nested role and access
 * group lists, and UserRoleListItem is the element type of the roles list. Column attributes on
 * each property set visibility, sorting, editing and filters. Roles, Groups, Status and AD each
 * name their own filter element, and the class-level setting adds the search-term filter.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using System.Collections.Generic;

namespace GalmeRo.Common.ViewModels;

[ColumnSettings(FilterElements.SearchTerm, true, false, false)]
public sealed class AdminListItem
{
    [ColumnDefinition(Visible = false)]
    public string Id { get; set; }

    [ColumnDefinition(HeaderSort = true, Frozen = true)]
    [ColumnSettings(editable: true)]
    public string Name { get; set; }

    /// <summary>
    /// Roles and Groups hold nested item lists rather than text, and header sorting is turned off
    /// for both.
    /// </summary>
    [ColumnDefinition(HeaderSort = false)]
    [ColumnSettings(FilterElements.UserRoles, true, false, true)]
    public List<UserRoleListItem> Roles { get; set; }

    [ColumnDefinition(HeaderSort = false)]
    [ColumnSettings(FilterElements.UserGroups, true, false, true)]
    public List<AccessGroupListItem> Groups { get; set; }

    [ColumnDefinition]
    [ColumnSettings(FilterElements.UserStatus, true, false, false)]
    public string Status { get; set; }

    [ColumnDefinition(HeaderSort = false)]
    [ColumnSettings(FilterElements.Undefined, false, false, true)]
    public string Email { get; set; }

    /// <summary>
    /// AD is a bool column that sorts from its header and uses the ADStatus filter element.
    /// </summary>
    [ColumnDefinition(HeaderSort = true)]
    [ColumnSettings(FilterElements.ADStatus, false, false, false)]
    public bool AD { get; set; }

    [ColumnDefinition(HeaderSort = false)]
    [ColumnSettings(FilterElements.Undefined, false, false, true)]
    public string EmployeeId { get; set; }

    [ColumnDefinition(HeaderSort = false)]
    [ColumnSettings(FilterElements.Undefined, false, false, true)]
    public string EmployeeFullName { get; set; }

    [ColumnDefinition(HeaderSort = false)]
    [ColumnSettings(FilterElements.Undefined, false, false, true)]
    public string DepartmentId { get; set; }

    [ColumnDefinition(HeaderSort = false)]
    [ColumnSettings(FilterElements.Undefined, false, false, true)]
    public string DepartmentName { get; set; }

    /// <summary>
    /// Same fixed, frozen, locked 95-wide ServiceField column as the other list rows.
    /// </summary>
    [ColumnDefinition(Width = 95, MinWidth = 95, HeaderSort = false, Frozen = true)]
    [ColumnSettings(editable: true, locked: true)]
    public string ServiceField { get; set; }
}

/// <summary>
/// Has no column attributes of its own, and every member, including Roles, is a string.
/// </summary>
public sealed class UserRoleListItem
{
    public string Id { get; set; }
    public string UserId { get; set; }
    public string Roles { get; set; }
}
