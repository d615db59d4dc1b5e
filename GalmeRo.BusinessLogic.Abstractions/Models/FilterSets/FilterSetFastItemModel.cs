/*
 * Holds one name/value pair that belongs to a filter set, linked through FilterSetId.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.FilterSets;


public class FilterSetFastItemModel
{
    public long Id { get; set; }

    public long FilterSetId { get; set; }

    public string Name { get; set; }

    public string Value { get; set; }
}
