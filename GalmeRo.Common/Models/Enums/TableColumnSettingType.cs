/*
 * Per-column table settings; None is zero, the default.
 */
namespace GalmeRo.Common.Models.Enums;

public enum TableColumnSettingType
{
    None,
    SortingAsc,
    SortingDesc,
    HiddenColumn,
    DisplayFastFilter
}
