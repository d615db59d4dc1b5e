/*
 * Lists the kinds of value a filter element accepts; Undefined is zero.
 */
namespace GalmeRo.Common.Models.Enums;

public enum FilterValueTypes
{
    Undefined,
    String,
    Number,
    Boolean,
    DateTime,
    Select,
    SelectOrString,
    SelectOneOf
}
