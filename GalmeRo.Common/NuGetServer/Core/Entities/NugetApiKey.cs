using System.ComponentModel.DataAnnotations;

namespace GalmeRo.NuGetServer.Core.Entities;

/// <summary>
/// An API key accepted by the NuGet feed.
/// </summary>
public class NugetApiKey
{
    [Key]
    public long Id { get; set; }

    public string Key { get; set; }
}
