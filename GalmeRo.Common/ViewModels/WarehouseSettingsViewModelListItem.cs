/*
 * A warehouse-settings grid row with no mapping constructor, so callers fill it by setting
 * properties. Id, IsDefault and IsConnected are kept in the row data but marked invisible.
 */
using System;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.ViewModels
{
    [ColumnSettings(visible: false, toggeable: false, FastFilter = FilterElements.SearchTerm)]
    public class WarehouseSettingsViewModelListItem
    {
        [ColumnDefinition(Visible = false)] public long Id { get; set; }
        [ColumnDefinition(Visible = false)] public bool IsDefault { get; set; }
        
        [ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenFirst)]
        [ColumnSettings(visible: true, columnReadonly: false)]
        public string Name { get; set; }

        /// <summary>
        /// The type name column carries the provider-type fast filter, which is marked as the
        /// default one. It is also the second column to hide as space shrinks.
        /// </summary>
        [ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenSecond)]
        [ColumnSettings(visible: false, columnReadonly: false, DefaultFastFilter = true,
            FastFilter = FilterElements.WarehouseProviderType)]
        public string TypeName { get; set; }
        
        [ColumnDefinition]
        [ColumnSettings(visible: false, columnReadonly: false)]
        public string Path { get; set; }
    
        [ColumnDefinition(Visible = false)] public bool IsConnected { get; set; }
        [ColumnDefinition(HeaderSort = true)] public DateTime CreatedOn { get; set; }
        [ColumnDefinition(HeaderSort = true)] public DateTime? ModifiedOn { get; set; }
    
        /// <summary>
        /// No code here sets ServiceField; it defines a narrow, frozen, unsortable read-only
        /// column.
        /// </summary>
        [ColumnDefinition(Width = 95, MinWidth = 95, HeaderSort = false, Frozen = true),
         ColumnSettings(visible: true, columnReadonly: true)]
        public string ServiceField { get; set; }
    }
}
