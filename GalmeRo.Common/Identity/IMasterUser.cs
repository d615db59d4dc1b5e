using GalmeRo.Common.Enums;
using GalmeRo.Common.Models;
using GalmeRo.Common.Models.Entities;
using Microsoft.AspNetCore.Identity;

namespace GalmeRo.Common.Identity;

/// <summary>
/// The user a database session and a service act for: identity, role permissions and the access
/// groups those permissions apply to. SystemMasterUser is the full-rights implementation.
/// </summary>
public interface IMasterUser
{
    string Id { get; }

    string Login { get; }

    bool IsAdmin { get; }

    bool IsDeveloper { get; }

    Task<bool> HasPermissionAsync(PermissionEnum permission);

    Task<bool> CanModifyAsync(string objectName);

    /// <summary>
    /// Ids of every access group the user belongs to.
    /// </summary>
    Task<List<long>> GetAccessGroupIdsAsync();

    /// <summary>
    /// Ids of the access groups in which the user holds the permission.
    /// </summary>
    Task<List<long>> GetAccessGroupIdsAsync(PermissionEnum permission);

    Task<UserLoginInfo> GetADLoginByIdAsync();

    /// <summary>
    /// Access groups the user may pick, by id and name.
    /// </summary>
    Task<Dictionary<long, string>> ListAvailableGroupsAsync();

    Task<bool> CanSetAccessGroupsAsync(PermissionEnum permission);

    Task<bool> CheckAccessGroupAsync(long? recordGroupId, PermissionEnum? requiredPermission = null);

    Task<List<AccessGroup>> ListAccessGroupsAsync(PermissionEnum permission);

    Task<(string FullName, string Domain)> GetDomainUserAsync();

    Task<List<PermissionEnum>> GetRolePermissionsAsync();

    HashSet<PatScope> GetUserTokenScopes();

    Task<bool> CanChangeIsPrivateAsync(IPrivateItemModel model);

    Task<bool> UsesPrivateItemsAsync();
}
