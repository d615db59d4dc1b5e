using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// A fast filter value of a filter set, stored as a name and value pair.
/// </summary>
public class FilterSetFastItem : IEntity
{
    [Key]
    public long Id { get; set; }

    public long FilterSetId { get; set; }

    public string Name { get; set; }

    public string Value { get; set; }
}
