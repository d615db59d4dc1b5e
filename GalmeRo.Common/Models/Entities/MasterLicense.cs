using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// The installed master licence file (Base64); at most one row is expected.
/// </summary>
public class MasterLicense : IEntity
{
    [Key]
    public long Id { get; set; }

    public string LicFile { get; set; }
}
