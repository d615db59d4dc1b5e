/*
 * Table row for an RPA parameter, copied from the parameter entity, with its access group reduced
 * to an id and name pair. Unlike most rows here, Id is a visible column declared filterable. Key
 * is declared sortable but not filterable, and uses the Data filter element.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.ViewModels.Lists;

[ColumnSettings(FilterElements.SearchTerm, isDefaultValue: true)]
public sealed class RpaParameterListItem
{
    public RpaParameterListItem()
    {
    }

    public RpaParameterListItem(GalmeRo.Common.Models.Entities.RpaParameter rpaParamater)
    {
        Id = rpaParamater.Id;
        Key = rpaParamater.Key;
        Description = rpaParamater.Description;
        Type = rpaParamater.Type;
        Value = rpaParamater.Value;
        // A null AccessGroupId leaves AccessGroup null. Otherwise the id and name are read from
        // the entity's AccessGroup navigation property, which must then be loaded, or this line
        // throws NullReferenceException.
        AccessGroup = rpaParamater.AccessGroupId is null
            ? null
            : new AccessGroupInfo(rpaParamater.AccessGroup.Id, rpaParamater.AccessGroup.Name);
        CreatedOn = rpaParamater.CreatedOn;
        ModifiedOn = rpaParamater.ModifiedOn;
    }
    
    [ColumnDefinition(Width = 100, MinWidth = 100)]
    [ColumnSettings(isFilterable: true, sortable: false)]
    public long Id { get; set; }
    
    [ColumnDefinition(Frozen = true)]
    [ColumnSettings(FilterElements.Data, isFilterable: false, sortable: true)]
    public string Key { get; set; }

    [ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenFirst)]
    public string Description { get; set; }

    [ColumnDefinition(Width = 250, Responsive = ColumnResponsivePriority.Default)]
    [ColumnSettings(FilterElements.DataType)]
    public DataType Type { get; set; }

    [ColumnDefinition]
    public string Value { get; set; }

    [ColumnDefinition(Width = 200, Responsive = ColumnResponsivePriority.HiddenSecond)]
    [ColumnSettings(filterElement: FilterElements.AccessGroup)]
    public AccessGroupInfo AccessGroup { get; set; }

    [ColumnDefinition(Width = 150)]
    public DateTime CreatedOn { get; set; }

    [ColumnDefinition(Width = 150)]
    public DateTime? ModifiedOn { get; set; }
    
    [ColumnDefinition(Width = 95, MinWidth = 95, HeaderSort = false, Frozen = true)]
    [ColumnSettings(isFilterable: true, sortable: true)]
    public string ServiceField { get; set; }
}
