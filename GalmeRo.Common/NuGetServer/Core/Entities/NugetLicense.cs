using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.NuGetServer.Core.Entities;

/// <summary>
/// A license that NuGet packages declare.
/// </summary>
public class NugetLicense : IEntity, ILookupEntityNew
{
    [Key]
    public long Id { get; set; }

    public string Name { get; set; }

    public List<NugetPackage> Packages { get; set; } = [];
}
