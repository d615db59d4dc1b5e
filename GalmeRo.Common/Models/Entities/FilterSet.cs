using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// A user's saved filter for one list (ControllerName), with its condition items and fast filter
/// values; OrderNum places it among the user's sets.
/// </summary>
public class FilterSet : IEntity
{
    [Key]
    public long Id { get; set; }

    public string User { get; set; }

    public string ControllerName { get; set; }

    public string Name { get; set; }

    public DateTime CreationTime { get; set; }

    public int OrderNum { get; set; }

    public List<FilterSetItem> FilterSetItems { get; set; }

    public List<FilterSetFastItem> FilterSetFastItems { get; set; }
}
