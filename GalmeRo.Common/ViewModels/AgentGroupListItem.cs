/*
 * Row model for the agent group list, with editable name and description columns and creation and
 * modification times that sort from the header.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using System;

namespace GalmeRo.Common.ViewModels
{
    /// <summary>
    /// The search-term filter is given through the named FastFilter property, not the positional
    /// filter argument.
    /// </summary>
    [ColumnSettings(false, false, FastFilter = FilterElements.SearchTerm)]
    public class AgentGroupListItem
    {
        [ColumnDefinition(Visible = false)]
        public long Id { get; set; }

        [ColumnDefinition(Frozen = true)]
        [ColumnSettings(editable: true)]
        public string Name { get; set; }

        [ColumnDefinition]
        [ColumnSettings(editable: true)]
        public string Description { get; set; }

        [ColumnDefinition(HeaderSort = true)]
        public DateTime CreatedOn { get; set; }

        [ColumnDefinition(HeaderSort = true)]
        public DateTime? ModifiedOn { get; set; }

        /// <summary>
        /// Fixed, frozen, locked ServiceField column 95 wide.
        /// </summary>
        [ColumnDefinition(Width = 95, MinWidth = 95, HeaderSort = false, Frozen = true)]
        [ColumnSettings(editable: true, locked: true)]
        public string ServiceField { get; set; }
    }
}
