/*
 * Attribute on a class or property that carries column settings: a fast filter element, whether
 * that fast filter is on by default, and flags for hiding, sorting, filtering, editing, locking,
 * position, visibility and clicking. The first constructor makes the fast filter a required first
 * argument and forwards everything to the second, merging defaultFastFilter and isDefaultValue
 * with OR. The second copies each argument into its settable property, so named property
 * assignments in the attribute usage can still override them. FilterColumnsMapper reads FastFilter
 * and DefaultFastFilter back through reflection.
 */
using System;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.Filters.Models.Filters;

/// <summary>
/// AttributeUsage allows classes and properties only; AllowMultiple is left false, so each target
/// takes at most one.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
public sealed class ColumnSettingsAttribute : Attribute
{
    /// <summary>
    /// isDefaultValue is the named form of defaultFastFilter: either one sets DefaultFastFilter.
    /// </summary>
    public ColumnSettingsAttribute(
        FilterElements fastFilter,
        bool defaultFastFilter = false,
        bool hidingDisabled = false,
        bool sortingDisabled = false,
        bool isDefaultValue = false,
        bool isFilterable = false,
        bool sortable = false,
        bool hasValueFilter = false,
        bool searchDisabled = false,
        bool editable = false,
        bool locked = false,
        bool fixedPosition = false,
        bool visible = true,
        bool hidden = false,
        bool columnReadonly = false,
        bool toggeable = true,
        bool clickable = true,
        bool match = false)
        : this(hidingDisabled, sortingDisabled, fastFilter, defaultFastFilter || isDefaultValue, isFilterable,
            sortable, hasValueFilter, searchDisabled, editable, locked, fixedPosition, visible, hidden,
            columnReadonly, toggeable, clickable, match)
    {
    }


    /// <summary>
    /// Leaves FastFilter at the enum's default value unless filterElement is given.
    /// </summary>
    public ColumnSettingsAttribute(
        bool hidingDisabled = false,
        bool sortingDisabled = false,
        FilterElements filterElement = default,
        bool isDefaultValue = false,
        bool isFilterable = false,
        bool sortable = false,
        bool hasValueFilter = false,
        bool searchDisabled = false,
        bool editable = false,
        bool locked = false,
        bool fixedPosition = false,
        bool visible = true,
        bool hidden = false,
        bool columnReadonly = false,
        bool toggeable = true,
        bool clickable = true,
        bool match = false)
    {
        // Each parameter maps one-to-one onto a property; visible, toggeable and clickable default
        // to true and every other flag to false.
        HidingDisabled = hidingDisabled;
        SortingDisabled = sortingDisabled;
        FastFilter = filterElement;
        // Through the first constructor this is true when either source flag is true, e.g.
        // defaultFastFilter false with isDefaultValue true gives true.
        DefaultFastFilter = isDefaultValue;
        IsFilterable = isFilterable;
        Sortable = sortable;
        HasValueFilter = hasValueFilter;
        SearchDisabled = searchDisabled;
        Editable = editable;
        Locked = locked;
        FixedPosition = fixedPosition;
        Visible = visible;
        Hidden = hidden;
        ColumnReadonly = columnReadonly;
        Toggeable = toggeable;
        Clickable = clickable;
        Match = match;
    }


    /// <summary>
    /// FilterColumnsMapper skips a property whose value here is FilterElements.Undefined.
    /// </summary>
    public FilterElements FastFilter { get; set; }

    /// <summary>
    /// FilterColumnsMapper, when asked for default settings, keeps only properties with this set.
    /// </summary>
    public bool DefaultFastFilter { get; set; }

    public bool HidingDisabled { get; set; }

    public bool SortingDisabled { get; set; }

    public bool IsFilterable { get; set; }

    public bool Sortable { get; set; }

    public bool HasValueFilter { get; set; }

    public bool SearchDisabled { get; set; }

    public bool Editable { get; set; }

    public bool Locked { get; set; }

    public bool FixedPosition { get; set; }

    public bool Visible { get; set; }

    public bool Hidden { get; set; }

    public bool ColumnReadonly { get; set; }

    public bool Toggeable { get; set; }

    public bool Clickable { get; set; }

    public bool Match { get; set; }
}
