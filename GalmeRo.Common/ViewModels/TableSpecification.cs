using System.Collections.Generic;

namespace GalmeRo.Common.ViewModels
{
    /// <summary>
    /// Which columns a table may hide, sort and fast filter, with the current user's default
    /// settings.
    /// </summary>
    public class TableSpecification
    {
        /// <summary>
        /// Столбцы, которые не подлежат скрытию
        /// </summary>
        public List<string> ColumnsHidingDisabled { get; set; }

        /// <summary>
        /// Столбцы, для которых нельзя осуществлять сортировку
        /// </summary>
        public List<string> ColumnsSortingDisabled { get; set; }

        /// <summary>
        /// Столбцы, для которых применяется быстрый фильтр
        /// </summary>
        public List<string> ColumnsWithFastFilter { get; set; }

        /// <summary>
        /// Столбцы, для которых быстрый фильтр установлен по-умолчанию
        /// </summary>
        public List<string> ColumnsWithDefaultFastFilters { get; set; }

        /// <summary>
        /// Настройки таблицы по-умолчанию для текущего пользователя
        /// </summary>
        public TableSettingsViewModel DefaultSettings { get; set; }
    }
}
