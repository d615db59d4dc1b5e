/*
 * Record describing a warehouse configuration: a name, a provider type from WarehouseStatic, a
 * path, and an optional dictionary of string parameters.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using static GalmeRo.Common.Enums.WarehouseStatic;

namespace GalmeRo.BusinessLogic.Abstractions.Models;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public record WarehouseSettingsModel
{
    public string? Name { get; set; }
    public WarehouseProviderType Type { get; set; }
    public string? Path { get; set; }
    public Dictionary<string,string>? Parameters { get; set; }
}
