using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Comparers;

/// <summary>
/// Two column settings are equal when column, setting type and order match; the Id is ignored,
/// so a column sent by the client equals the stored one it describes.
/// </summary>
public sealed class TableColumnSettingComparer : IEqualityComparer<TableColumnSetting>
{
    public bool Equals(TableColumnSetting? x, TableColumnSetting? y)
    {
        if (ReferenceEquals(x, y))
        {
            return true;
        }

        if (x is null || y is null)
        {
            return false;
        }

        return x.ColumnName == y.ColumnName && x.SettingType == y.SettingType && x.Order == y.Order;
    }

    public int GetHashCode(TableColumnSetting obj)
    {
        return HashCode.Combine(obj.ColumnName, obj.SettingType, obj.Order);
    }
}
