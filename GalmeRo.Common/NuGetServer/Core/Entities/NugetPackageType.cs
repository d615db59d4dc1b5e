using System.ComponentModel.DataAnnotations;

namespace GalmeRo.NuGetServer.Core.Entities;

/// <summary>
/// A package type that a NuGet package version declares.
/// </summary>
public class NugetPackageType
{
    [Key]
    public long Id { get; set; }

    public long PackageId { get; set; }

    public NugetPackage Package { get; set; }

    public string Name { get; set; }
}
