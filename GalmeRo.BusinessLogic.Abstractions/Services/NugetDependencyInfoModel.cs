/*
 * Describes a package dependency for display. Text fields start empty and the author and tag lists
 * start as empty arrays, so Versions is the only reference property that starts null. TagsAsString
 * is set on its own and is not derived from Tags.
 */
using System.ComponentModel.DataAnnotations;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

public class NugetDependencyInfoModel
{
    public long Id { get; set; }

    public string Name { get; set; } = string.Empty;

    [Display(Name = "Description")]
    public string Description { get; set; } = string.Empty;

    public IEnumerable<string> Authors { get; set; } = Array.Empty<string>();

    [Display(Name = "Tags")]
    public IEnumerable<string> Tags { get; set; } = Array.Empty<string>();
    public string[] Versions { get; set; }
    public string TagsAsString { get; set; } = string.Empty;
    
    public string LastVersion { get; set; } = string.Empty;
}
