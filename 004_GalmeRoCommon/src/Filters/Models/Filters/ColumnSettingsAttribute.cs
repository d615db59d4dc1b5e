using System;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.Filters.Models.Filters;

/// <summary>
/// Marks a columns class or its properties with quick-filter and column options that
/// FilterColumnsMapper reads.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
public sealed class ColumnSettingsAttribute : Attribute
{
    public ColumnSettingsAttribute(
        FilterElements fastFilter,
        bool defaultFastFilter = false,
        bool hidingDisabled = false,
        bool sortingDisabled = false)
    {
        FastFilter = fastFilter;
        DefaultFastFilter = defaultFastFilter;
        HidingDisabled = hidingDisabled;
        SortingDisabled = sortingDisabled;
    }


    /// <summary>
    /// Leaves FastFilter at the enum's default value, since this constructor does not set it.
    /// </summary>
    public ColumnSettingsAttribute(
        bool hidingDisabled = false,
        bool sortingDisabled = false)
    {
        HidingDisabled = hidingDisabled;
        SortingDisabled = sortingDisabled;
    }


    public FilterElements FastFilter { get; set; }

    public bool DefaultFastFilter { get; set; }

    public bool HidingDisabled { get; set; }

    public bool SortingDisabled { get; set; }
}
