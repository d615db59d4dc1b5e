using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// This installation's licence identifier, created once on first start.
/// </summary>
public class MasterLicenseConfig : IEntity
{
    [Key]
    public long Id { get; set; }

    public string LicenseUid { get; set; }
}
