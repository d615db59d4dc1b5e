using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.NuGetServer.Core.Entities;

/// <summary>
/// One version of a package in the NuGet feed. A name and version pair is unique, compared by the
/// lower-cased NormalizedName.
/// </summary>
[Index(nameof(NormalizedName), nameof(Version), IsUnique = true)]
public class NugetPackage : IEntity
{
    [Key]
    public long Id { get; set; }

    public string Name { get; set; }

    [MaxLength(128)]
    public string NormalizedName { get; set; }

    public string Version { get; set; }

    public string NormalizedVersionString { get; set; }

    public string? Description { get; set; }

    public long? LicenseId { get; set; }

    public NugetLicense? License { get; set; }

    public List<NugetAuthor> Authors { get; set; } = [];

    public List<NugetTag> Tags { get; set; } = [];

    public List<NugetPackageType> PackageTypes { get; set; } = [];

    public List<NugetPackageDependency> Dependencies { get; set; } = [];

    public List<NugetTargetFramework> TargetFrameworks { get; set; } = [];

    public DateTime CreatedOn { get; set; }

    /// <summary>
    /// Author names of the loaded Authors.
    /// </summary>
    [NotMapped]
    public IEnumerable<string> StringAuthors => Authors.Select(author => author.Name);

    /// <summary>
    /// Tag names of the loaded Tags.
    /// </summary>
    [NotMapped]
    public IEnumerable<string> StringTags => Tags.Select(tag => tag.Name);
}
