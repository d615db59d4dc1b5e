/*
 * Table row for a role, filled by an object initializer because Id, Name and NormalizedName are
 * required and init-only.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Constants;

namespace GalmeRo.Common.ViewModels.Lists;

[ColumnSettings(FilterElements.SearchTerm, isDefaultValue: false)]
public sealed class RolesListItem
{
    [ColumnDefinition(Visible = false)]
    public required string Id { get; init; }

    [ColumnDefinition(Frozen = true)]
    public required string Name { get; init; }

    [ColumnDefinition]
    public required string NormalizedName { get; init; }
    
    /// <summary>
    /// Recomputed on every read by an exact, case-sensitive comparison of Name with the admin role
    /// constant.
    /// </summary>
    [ColumnDefinition(Visible = false)]
    public bool IsAdmin => Name == UserRoles.ADMIN_ROLE;

    [ColumnDefinition(Width = 95, MinWidth = 95, HeaderSort = false, Frozen = true)]
    [ColumnSettings(isFilterable: true, sortable: true)]
    public string ServiceField { get; set; }
}
