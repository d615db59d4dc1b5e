using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.NuGetServer.Core.Entities;

/// <summary>
/// A personal access token; only the hash of the token is stored.
/// </summary>
public class PersonalAccessToken : IEntity
{
    [Key]
    public long Id { get; set; }

    public string TokenHash { get; set; }
}
