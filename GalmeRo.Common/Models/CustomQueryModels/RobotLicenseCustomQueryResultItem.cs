/*
 * License result row with its access group and utilization list, plus two small companion shapes.
 * It declares the robot license permissions and carries a RowVersion marked with [Timestamp], the
 * data annotation for a concurrency token.
 */
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Attributes;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.Interfaces;
using EVVIVIO.Utilities.QLicenseCore;
using System.ComponentModel.DataAnnotations;

namespace GalmeRo.Common.Models.CustomQueryModels;

[Permission(
	PermissionEnum.RobotLicenseRead,
	PermissionEnum.RobotLicenseCreate,
	PermissionEnum.RobotLicenseUpdate,
	PermissionEnum.RobotLicenseDelete)]
public sealed class RobotLicenseCustomQueryResultItem : IRestrictedEntity
{
    public long Id { get; set; }

	public string Name { get; set; }

    public string LicenseFile { get; set; }

    public string LicenseUid { get; set; }

    public DateTime ExpirationDateStart { get; set; }

    public DateTime ExpirationDateEnd { get; set; }

    public string LicenseHash { get; set; }

	public EVVIVIO.Utilities.QLicenseCore.LicenseTypes LicenseType { get; set; }
    
	public LicenseStatus LicenseStatus { get; set; }

	/// <summary>
	/// Defaults to true, so a new instance counts as free until it is set otherwise.
	/// </summary>
	public bool IsFree { get; set; } = true;

    [Timestamp]
    public byte[] RowVersion { get; set; }
    
    public AccessGroup AccessGroup { get; set; }
    
    public long? AccessGroupId { get; set; }

    /// <summary>
    /// Starts as an empty list, so callers can add entries without a null check.
    /// </summary>
    public List<LicenseUtilizationCustomQueryItem> LicenseUtilizations { get; set; } = new();
}

/// <summary>
/// Utilization link for one license; WorkDefinitionId is nullable, so a utilization need not name a
/// work definition.
/// </summary>
public class LicenseUtilizationCustomQueryItem
{
	public long Id { get; set; }
	public long RobotLicenseId { get; set; }
	public long? WorkDefinitionId { get; set; }
	public string UtilizationUserId { get; set; }
}

public class GroupCustomQueryItem
{
	public long Id { get; set; }
	public string Name { get; set; }
	public string Description { get; set; }
}
