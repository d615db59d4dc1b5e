/*
 * One fast filter pairing an element type with a string value; the parameterless constructor
 * supports object-initializer creation.
 */
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.Filters.Models.Filters;

public sealed class FastFilterItem
{
    public FastFilterItem()
    {
    }


    public FastFilterItem(FilterElements elementType, string value)
    {
        ElementType = elementType;
        Value = value;
    }


    public FilterElements ElementType { get; set; }

    public string Value { get; set; }
}
