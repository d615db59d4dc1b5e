/*
 * Holds settings for one named list: column settings, success period, auto-refresh state and
 * interval, and extended settings.
 */
using System.Collections.Generic;

using GalmeRo.Common.Exceptions;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.ViewModels
{
    public class TableSettingsViewModel
    {
        public long Id { get; set; }

        public string ListName { get; set; }

        public IEnumerable<TableColumnSettingViewModel> ColumnSettings { get; set; }

        public PeriodExt? SuccessPeriod { get; set; }

        public bool AutoRefreshEnabled { get; set; }

        private int? _autoRefreshInterval;

        public int? AutoRefreshInterval
        {
            get => _autoRefreshInterval;
            set
            {
                // Null, 0 and any value of 30 or more are kept. Values from 1 to 29 and negative
                // values throw AutoRefreshIntervalOutOfRangeException, so 30 itself is accepted.
                if (value != null && value != 0 && value < 30)
                {
                    throw new AutoRefreshIntervalOutOfRangeException("AutoRefreshInterval must be greater than 30");
                }
                _autoRefreshInterval = value;
            }
        }

        public TableExtendedSettings ExtendedSettings { get; set; }
    }
}
