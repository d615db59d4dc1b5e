using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.NuGetServer.Core.Entities;

/// <summary>
/// A tag of NuGet packages; linked to its packages through NugetTagLinks.
/// </summary>
public class NugetTag : IEntity, ILookupEntityNew
{
    [Key]
    public long Id { get; set; }

    public string Name { get; set; }

    public List<NugetPackage> Packages { get; set; } = [];
}
