/*
 * Record holding one typed key/value entry with its id and its access groups kept as a single
 * string.
 */
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Models;

public record DataItem
{
    public long Id { get; set; }
    public DataType Type { get; set; }
    public string Key { get; set; }
    public string Value { get; set; }
    public string AccessGroups { get; set; }
}
