using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.NuGetServer.Core.Entities;

/// <summary>
/// An author named in NuGet packages; linked to its packages through NugetAuthorLinks.
/// </summary>
public class NugetAuthor : IEntity, ILookupEntityNew
{
    [Key]
    public long Id { get; set; }

    public string Name { get; set; }

    public List<NugetPackage> Packages { get; set; } = [];
}
