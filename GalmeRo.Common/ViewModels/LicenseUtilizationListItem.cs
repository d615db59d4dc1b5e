/*
 * Defines one row of the license utilization list, with attributes marking which columns are
 * visible or frozen and which are tied to filter elements.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

using GalmeRo.Common.Extensions;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.Common.ViewModels
{
    /// <summary>
    /// The Period filter element is attached to the class as a whole rather than to one column.
    /// </summary>
    [ColumnSettings(FilterElements.Period)]
    public sealed class LicenseUtilizationListItem
    {
        /// <summary>
        /// Id stays in the row but is marked not visible.
        /// </summary>
        [ColumnDefinition(Visible = false)]
        public long Id { get; set; }

        /// <summary>
        /// LicenseUID is the frozen column. Like the other required members, it must be set in any
        /// object initializer.
        /// </summary>
        [ColumnDefinition(Frozen = true)]
        [ColumnSettings(match: true)]
        public required string LicenseUID { get; set; }

        [ColumnDefinition]
        [ColumnSettings(FilterElements.LicenseName)]
        public required string LicenseName { get; set; }

        [ColumnDefinition]
        public required string UserID { get; set; }

        [ColumnDefinition]
        public DateTime? UtilizeStartTime { get; set; }

        [ColumnDefinition]
        public DateTime? UtilizeEndTime { get; set; }

        [ColumnDefinition]
        public required LicenseRequester LicenseRequester { get; set; }

        [ColumnDefinition]
        public string? WorkDefentionName { get; set; }
    }
}
