/*
 * Row shape for a list of NuGet dependency versions, filled property by property since it has no
 * constructors. Each property's column attributes set its visibility, width, freezing, header
 * sorting and filter flags. The class attribute passes the search-term filter element with
 * isDefaultValue true.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.ViewModels.Lists;

[ColumnSettings(FilterElements.SearchTerm, isDefaultValue: true)]
public sealed class NugetDependencyVersionListItem
{
    [ColumnDefinition(Visible = false)]
    public long Id { get; set; }

    [ColumnDefinition]
    [ColumnSettings(isFilterable: true, sortable: false)]
    public string Version { get; set; }
    
    [ColumnDefinition]
    public string License { get; set; }
    
    [ColumnDefinition(HeaderSort = false)]
    public IEnumerable<string> Authors { get; set; }
    
    [ColumnDefinition(Visible = true)]
    [ColumnSettings(isFilterable: false, sortable: false)]
    public DateTime CreatedOn { get; set; }
    
    [ColumnDefinition(Width = 95, MinWidth = 95, HeaderSort = false, Frozen = true)]
    [ColumnSettings(isFilterable: true, sortable: true)]
    public string ServiceField { get; set; }
}
