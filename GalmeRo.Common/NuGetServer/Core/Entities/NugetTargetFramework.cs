using System.ComponentModel.DataAnnotations;

namespace GalmeRo.NuGetServer.Core.Entities;

/// <summary>
/// A target framework that a NuGet package version supports.
/// </summary>
public class NugetTargetFramework
{
    [Key]
    public long Id { get; set; }

    public long PackageId { get; set; }

    public NugetPackage Package { get; set; }

    public string Moniker { get; set; }
}
