/*
 * Init-only description of one custom filter condition: field id, display name, value type,
 * optional filter element and condition operator, and the value held as a string.
 */
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.Filters.Models.Filters;

public sealed class CustomFilterItem
{
    public long? Id { get; init; }

    public long CustomFilterSetId { get; init; }

    public string FieldId { get; init; }

    public string DisplayName { get; init; }

    public FilterValueTypes ValueType { get; init; }

    public FilterElements? FilterElement { get; init; }

    public FilterConditions? ConditionOperator { get; init; }

    public string Value { get; init; }
}
