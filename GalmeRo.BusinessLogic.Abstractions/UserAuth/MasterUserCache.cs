/*
 * Caches role permissions, permissions per access group id, and a private-items flag that starts
 * false.
 */
using GalmeRo.Common.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.UserAuth;

public sealed class MasterUserCache
{
    public List<PermissionEnum> UserRolesPermissionList { get; set; }

    public Dictionary<long, List<PermissionEnum>> AccessGroupPermissionsDict { get; set; }

    public bool UsesPrivateItems { get; set; } = false;
}
