/*
 * Record of package metadata in which every field is an optional string, including the version,
 * which is kept as unparsed text.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models;

public record NuspecModel
{
    public string? Name { get; set; }
    public string? Version { get; set; }
    public string? License { get; set; }
    public string? Authors { get; set; }
    public string? Tags { get; set; }
    public string? Description { get; set; }
}
