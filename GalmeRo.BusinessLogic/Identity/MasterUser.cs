using System.Security.Claims;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using GalmeRo.BusinessLogic.Abstractions.Cache;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Abstractions.UserAuth;
using GalmeRo.Common.Common;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models;
using GalmeRo.Infrastructure.UserAuth;

namespace GalmeRo.BusinessLogic.Identity;

/// <summary>
/// The user of the current HTTP request: id and login from the signed-in principal, permissions and
/// access groups from IMasterUserCacheService. Without a request (background jobs, hosted services,
/// the initialiser) it answers as SystemMasterUser; with a request but no signed-in user it is a
/// user with no id, no permissions and no groups.
/// </summary>
/// <remarks>
/// The request is read on every call, not kept, because a pooled master context can hold the
/// instance it resolved across requests.
/// </remarks>
public class MasterUser : IMasterUser
{
    private const string ActiveDirectoryLoginProvider = "Active Directory";

    private static readonly SystemMasterUser SystemUser = SystemMasterUser.Create();

    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly IMasterUserCacheService _masterUserCacheService;
    private readonly IMasterDatabaseFactory _databaseFactory;
    private readonly IClaimService _claimService;

    public MasterUser(
        IHttpContextAccessor httpContextAccessor,
        IMasterUserCacheService masterUserCacheService,
        IMasterDatabaseFactory databaseFactory,
        IClaimService claimService)
    {
        _httpContextAccessor = httpContextAccessor;
        _masterUserCacheService = masterUserCacheService;
        _databaseFactory = databaseFactory;
        _claimService = claimService;
    }

    private bool HasRequest => _httpContextAccessor.HttpContext != null;

    private ClaimsPrincipal? Principal => _httpContextAccessor.HttpContext?.User;

    public string Id => HasRequest ? Principal?.FindFirstValue(ClaimTypes.NameIdentifier) : SystemUser.Id;

    public string Login => HasRequest ? (Id == null ? null : Principal!.FindFirstValue(ClaimTypes.Name)) : SystemUser.Login;

    public bool IsAdmin => HasRequest ? Id != null && Principal!.IsAdmin() : SystemUser.IsAdmin;

    public bool IsDeveloper => HasRequest ? Id != null && Principal!.IsDeveloper() : SystemUser.IsDeveloper;

    /// <summary>
    /// The role-wide permissions; admins hold every permission.
    /// </summary>
    public async Task<bool> HasPermissionAsync(PermissionEnum permission)
    {
        if (!HasRequest) return await SystemUser.HasPermissionAsync(permission);
        if (IsAdmin) return true;

        var cache = await GetCacheAsync();
        return cache != null && cache.UserRolesPermissionList.Contains(permission);
    }

    /// <summary>
    /// True when a role permission names the object and ends in Create, Update or Delete, as
    /// ClaimsPrincipalExtension.CanModify reads the role claims.
    /// </summary>
    public async Task<bool> CanModifyAsync(string objectName)
    {
        if (!HasRequest) return await SystemUser.CanModifyAsync(objectName);
        if (IsAdmin) return true;

        var cache = await GetCacheAsync();
        return cache != null && cache.UserRolesPermissionList
            .Select(s => s.ToString())
            .Any(w => w.StartsWith(objectName, StringComparison.OrdinalIgnoreCase) &&
                      (w.EndsWith("Create", StringComparison.Ordinal) ||
                       w.EndsWith("Update", StringComparison.Ordinal) ||
                       w.EndsWith("Delete", StringComparison.Ordinal)));
    }

    public async Task<List<long>> GetAccessGroupIdsAsync()
    {
        if (!HasRequest) return await SystemUser.GetAccessGroupIdsAsync();

        var cache = await GetCacheAsync();
        return cache == null ? [] : cache.AccessGroupPermissionsDict.Keys.ToList();
    }

    public async Task<List<long>> GetAccessGroupIdsAsync(PermissionEnum permission)
    {
        if (!HasRequest) return await SystemUser.GetAccessGroupIdsAsync(permission);

        var cache = await GetCacheAsync();
        return cache == null
            ? []
            : cache.AccessGroupPermissionsDict.Where(w => w.Value.Contains(permission)).Select(s => s.Key).ToList();
    }

    /// <summary>
    /// The user's login of the Active Directory provider (key: the SID or object guid, display
    /// name: "domain\account"), or null when the user has none.
    /// </summary>
    public async Task<UserLoginInfo> GetADLoginByIdAsync()
    {
        if (!HasRequest) return await SystemUser.GetADLoginByIdAsync();
        if (Id == null) return null;

        return (await _claimService.GetLoginsAsync(Id)).FirstOrDefault(f => f.LoginProvider == ActiveDirectoryLoginProvider);
    }

    /// <summary>
    /// Admins may pick every access group; other users their own groups.
    /// </summary>
    public async Task<Dictionary<long, string>> ListAvailableGroupsAsync()
    {
        if (!HasRequest) return await SystemUser.ListAvailableGroupsAsync();
        if (Id == null) return [];

        var isAdmin = IsAdmin;
        var accessGroupIds = isAdmin ? [] : await GetAccessGroupIdsAsync();

        return await _databaseFactory.QueryAsync<AccessGroup, Dictionary<long, string>>(async query =>
                await query
                    .Where(w => isAdmin || accessGroupIds.Contains(w.Id))
                    .OrderBy(o => o.Id)
                    .ToDictionaryAsync(k => k.Id, v => v.Name),
            QueryInclude<AccessGroup>.Empty());
    }

    /// <summary>
    /// True for admins and for users holding the permission in at least one access group.
    /// </summary>
    public async Task<bool> CanSetAccessGroupsAsync(PermissionEnum permission)
    {
        if (!HasRequest) return await SystemUser.CanSetAccessGroupsAsync(permission);
        if (IsAdmin) return true;

        return (await GetAccessGroupIdsAsync(permission)).Count > 0;
    }

    /// <summary>
    /// A record without an access group is open to everyone; otherwise the user needs the group,
    /// with the required permission in it when one is given.
    /// </summary>
    public async Task<bool> CheckAccessGroupAsync(long? recordGroupId, PermissionEnum? requiredPermission = null)
    {
        if (!HasRequest) return await SystemUser.CheckAccessGroupAsync(recordGroupId, requiredPermission);
        if (IsAdmin || recordGroupId == null) return true;

        var accessGroupIds = requiredPermission.HasValue
            ? await GetAccessGroupIdsAsync(requiredPermission.Value)
            : await GetAccessGroupIdsAsync();
        return accessGroupIds.Contains(recordGroupId.Value);
    }

    /// <summary>
    /// The access groups in which the user holds the permission; admins get every access group.
    /// </summary>
    public async Task<List<AccessGroup>> ListAccessGroupsAsync(PermissionEnum permission)
    {
        if (!HasRequest) return await SystemUser.ListAccessGroupsAsync(permission);
        if (Id == null) return [];

        var isAdmin = IsAdmin;
        var accessGroupIds = isAdmin ? [] : await GetAccessGroupIdsAsync(permission);

        return await _databaseFactory.QueryAsync<AccessGroup, List<AccessGroup>>(async query =>
                await query
                    .Where(w => isAdmin || accessGroupIds.Contains(w.Id))
                    .OrderBy(o => o.Id)
                    .ToListAsync(),
            QueryInclude<AccessGroup>.Empty());
    }

    /// <summary>
    /// The domain and the account name of the Active Directory login ("corp.local\ann" gives
    /// ("corp.local", "ann")); empty strings when the user has no such login.
    /// </summary>
    public async Task<(string FullName, string Domain)> GetDomainUserAsync()
    {
        if (!HasRequest) return await SystemUser.GetDomainUserAsync();

        var login = await GetADLoginByIdAsync();
        var name = login?.ProviderDisplayName;
        if (string.IsNullOrEmpty(name)) return (string.Empty, string.Empty);

        var separatorIndex = name.LastIndexOf('\\');
        return separatorIndex < 0
            ? (string.Empty, name)
            : (name[..separatorIndex], name[(separatorIndex + 1)..]);
    }

    public async Task<List<PermissionEnum>> GetRolePermissionsAsync()
    {
        if (!HasRequest) return await SystemUser.GetRolePermissionsAsync();

        var cache = await GetCacheAsync();
        return cache == null ? [] : cache.UserRolesPermissionList.ToList();
    }

    /// <summary>
    /// The sign-in issues no token scope claim, so a request user holds no scope.
    /// </summary>
    public HashSet<PatScope> GetUserTokenScopes()
    {
        if (!HasRequest) return SystemUser.GetUserTokenScopes();

        return [];
    }

    /// <summary>
    /// Making an item private needs a user group with private items; an item that is private
    /// already (visible only to its creator and admins) may be made public again.
    /// </summary>
    public async Task<bool> CanChangeIsPrivateAsync(IPrivateItemModel model)
    {
        if (!HasRequest) return await SystemUser.CanChangeIsPrivateAsync(model);
        if (IsAdmin || (Id != null && model.IsPrivate)) return true;

        return await UsesPrivateItemsAsync();
    }

    public async Task<bool> UsesPrivateItemsAsync()
    {
        if (!HasRequest) return await SystemUser.UsesPrivateItemsAsync();

        var cache = await GetCacheAsync();
        return cache != null && cache.UsesPrivateItems;
    }

    /// <summary>
    /// The cached permissions of the signed-in user, or null when the request has none.
    /// </summary>
    private async Task<MasterUserCache?> GetCacheAsync()
    {
        var id = Id;
        return id == null ? null : await _masterUserCacheService.GetOrCreateAsync(id);
    }
}
