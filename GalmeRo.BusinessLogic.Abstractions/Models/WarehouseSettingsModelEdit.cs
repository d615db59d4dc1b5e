/*
 * Carries the editable settings of one warehouse: its id, name, provider type, path and free-form
 * string key/value parameters.
 */
using System.ComponentModel.DataAnnotations;
using static GalmeRo.Common.Enums.WarehouseStatic;

namespace GalmeRo.BusinessLogic.Abstractions.Models;

public record WarehouseSettingsModelEdit
{
    public int Id { get; set; }
    public string Name { get; set; }
    public WarehouseProviderType Type { get; set; }
    public string Path { get; set; }
    public Dictionary<string, string> Parameters { get; set; }
}
