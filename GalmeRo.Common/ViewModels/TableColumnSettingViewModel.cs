/*
 * Holds one column's setting type as text, its column name and its order.
 */
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.ViewModels
{
    public class TableColumnSettingViewModel
    {
        public string SettingType { get; set; }

        public string ColumnName { get; set; }

        public int Order { get; set; }
    }
}
