/*
 * Holds one saved condition of a filter set, linked through FilterSetId, with the field names,
 * type, enum names, operator and value all kept as strings.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.FilterSets;


public class FilterSetItemModel
{
    public long Id { get; set; }

    public long FilterSetId { get; set; }

    public string FullName { get; set; }

    public string DisplayName { get; set; }

    public string TypeName { get; set; }

    public string EnumNames { get; set; }

    public string ConditionOperator { get; set; }

    public string Value { get; set; }
}
