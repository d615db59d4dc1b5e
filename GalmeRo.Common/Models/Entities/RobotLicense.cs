using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Attributes;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// Competitive robot licence file with the data read from it. The licence library's enums are
/// written qualified because GalmeRo.Common.Models.Enums has a LicenseTypes of its own.
/// </summary>
[Permission(
    PermissionEnum.RobotLicenseRead,
    PermissionEnum.RobotLicenseCreate,
    PermissionEnum.RobotLicenseUpdate,
    PermissionEnum.RobotLicenseDelete)]
public class RobotLicense : IEntity, ILookupEntityNew, IRestrictedEntity
{
    [Key]
    public long Id { get; set; }

    public string? Name { get; set; }

    /// <summary>
    /// Base64 of the licence file.
    /// </summary>
    public string LicenseFile { get; set; }

    public string LicenseUid { get; set; }

    public DateTime ExpirationDateStart { get; set; }

    public DateTime ExpirationDateEnd { get; set; }

    /// <summary>
    /// Base64 MD5 of the decoded licence file.
    /// </summary>
    public string LicenseHash { get; set; }

    public EVVIVIO.Utilities.QLicenseCore.LicenseTypes LicenseType { get; set; }

    public EVVIVIO.Utilities.QLicenseCore.LicenseStatus LicenseStatus { get; set; }

    /// <summary>
    /// False while a <see cref="LicenseUtilization"/> holds the licence.
    /// </summary>
    public bool IsFree { get; set; } = true;

    [Timestamp]
    public byte[] RowVersion { get; set; }

    public long? AccessGroupId { get; set; }
    public AccessGroup AccessGroup { get; set; }

    public List<LicenseUtilization> LicenseUtilizations { get; set; }

    /// <summary>
    /// The name, or the licence UID when no name is set.
    /// </summary>
    [NotMapped]
    public string DisplayName => string.IsNullOrEmpty(Name) ? LicenseUid : Name;
}
