/*
 * Keeps the current sort column and direction and works out the next direction when a column is
 * chosen.
 */
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.ViewModels
{
    public class SortViewModel
    {
        public SortType SortOrder { get; private set; }
        public string CurrColumn { get; private set; }

        public SortViewModel(SortType sortOrder, string currColumn)
        {
            SortOrder = sortOrder;
            CurrColumn = currColumn;
        }

        /// <summary>
        /// Choosing the same column toggles: Desc becomes Asc and anything else becomes Desc, while
        /// another column always starts at Asc.
        /// </summary>
        public SortType GetSortTypeBySelectedColumn(string selectedColumn)
        {
            if (selectedColumn == CurrColumn)
            {
                return SortOrder == SortType.Desc
                    ? SortType.Asc
                    : SortType.Desc;
            }
            return SortType.Asc;
        }
    }
}
