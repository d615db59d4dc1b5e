using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// One use of a <see cref="RobotLicense"/>; an open use has no UtilizeEndTime.
/// </summary>
public class LicenseUtilization : IEntity
{
    [Key]
    public long Id { get; set; }

    public long RobotLicenseId { get; set; }
    public RobotLicense RobotLicense { get; set; }

    public string UserId { get; set; }

    public LicenseRequester LicenseRequester { get; set; }

    public DateTime UtilizeStartTime { get; set; }

    public DateTime? UtilizeEndTime { get; set; }
}
