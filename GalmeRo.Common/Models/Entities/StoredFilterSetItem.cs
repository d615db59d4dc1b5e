using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// One condition of a stored filter set: the field, the operator and the value as text.
/// </summary>
public class StoredFilterSetItem : IEntity
{
    /// <summary>
    /// For Entity Framework materialisation.
    /// </summary>
    private StoredFilterSetItem()
    {
    }

    public StoredFilterSetItem(CustomFilterItem filter)
    {
        FieldId = filter.FieldId;
        ConditionOperator = filter.ConditionOperator;
        Value = filter.Value;
    }

    [Key]
    public long Id { get; private set; }

    public long StoredFilterSetId { get; private set; }

    public string FieldId { get; private set; }

    public FilterConditions? ConditionOperator { get; private set; }

    public string Value { get; private set; }
}
