/*
 * Builds and caches, per user, the permissions that come from the user's own roles and from the
 * roles linked to the access groups the user belongs to, plus a flag for private items.
 * GetOrCreateAsync checks the user cache first and builds the entry through AddAsync and
 * CreateCacheAsync only on a miss. UpdateAsync rebuilds only entries that are already cached. A
 * second section keeps one shared dictionary of cancellation sources keyed by workflow id in a
 * separate cache entry. Callers can register a source, look it up, remove it or cancel a running
 * workflow through it.
 */
using System.Security.Claims;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

using NuGet.Packaging;

using GalmeRo.BusinessLogic.Abstractions.Cache;
using GalmeRo.BusinessLogic.Abstractions.UserAuth;
using GalmeRo.BusinessLogic.Abstractions.WorkflowToken;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.UserAuth;
using GalmeRo.Infrastructure.UserAuth;
using GalmeRo.BusinessLogic.Abstractions.Services;

namespace GalmeRo.BusinessLogic.Cache;

public class MasterUserCacheService : IMasterUserCacheService
{
    private readonly IMasterDatabaseFactory _databaseFactory;
    /// <summary>
    /// Holds one MasterUserCache per user, keyed by the user's Guid in string form.
    /// </summary>
    private readonly IMemoryCacheService<MasterUserCache> _memoryCacheService;
    /// <summary>
    /// Holds a single entry, under WorkflowCancellationCacheKey, whose dictionary is shared by
    /// every workflow.
    /// </summary>
    private readonly IMemoryCacheService<WorkflowCancellationCache> _workflowMemoryCacheService;
    private readonly SecurityConfiguration _securityConfiguration;
    private readonly IUserReadService _userReadService;
    private readonly IRoleReadService _roleReadService;

    private const string WorkflowCancellationCacheKey = "WorkflowCancellationCache";


    // Synchronisering f√∂r att skydda shared state
    private readonly SemaphoreSlim _lock = new(1, 1);

    public MasterUserCacheService(
        IMasterDatabaseFactory databaseFactory,
        IMemoryCacheService<MasterUserCache> memoryCacheService,
        IMemoryCacheService<WorkflowCancellationCache> workflowMemoryCacheService,
        SecurityConfiguration securityConfiguration,
        IUserReadService userReadService,
        IRoleReadService roleReadService)
    {
        _databaseFactory = databaseFactory;
        _memoryCacheService = memoryCacheService;
        _workflowMemoryCacheService = workflowMemoryCacheService;
        _securityConfiguration = securityConfiguration;
        _userReadService = userReadService;
        _roleReadService = roleReadService;
    }

    public async Task<MasterUserCache> GetOrCreateAsync(string id)
    {
        // This fast path takes no lock, so repeated reads of a cached user never wait on the
        // semaphore.
        if (_memoryCacheService.Exists(id))
        {
            return _memoryCacheService.Get(id);
        }

        await _lock.WaitAsync();

        try
        {
            // Checked again under the lock, so that when several callers miss at the same moment
            // only the first builds the entry and the others read it.
            if (_memoryCacheService.Exists(id) == false)
            {
                // Guid.Parse throws a FormatException if id is not a GUID, and the semaphore is
                // still released by the finally block.
                await AddAsync(Guid.Parse(id));
            }

            // Get returns default if the entry could not be stored, for example when the builder
            // returned null.
            return _memoryCacheService.Get(id);
        }
        finally
        {
            _lock.Release();
        }
    }

    public async Task AddAsync(Guid userId)
    {
        // No lifetime and repeat set to false mean the entry gets no expiration and no refresh
        // callback, so it stays until Remove or UpdateAsync replaces it.
        await _memoryCacheService.AddOrUpdateAsync(userId.ToString(), async () =>
        {
            return await CreateCacheAsync(userId);
        }, null, false);
    }

    public async Task UpdateAsync(Guid userId)
    {
        var key = userId.ToString();
        // Users not yet in the cache are skipped, so a permission change does not load entries
        // nobody has requested.
        if (_memoryCacheService.Exists(key))
        {
            await AddAsync(userId);
        }
    }

    public async Task UpdateAsync(List<Guid> userIds)
    {
        // Users are rebuilt one at a time, each awaiting its own database and role queries.
        foreach (var userId in userIds)
        {
            await UpdateAsync(userId);
        }
    }

    public void Remove(string userId)
    {
        if (_memoryCacheService.Exists(userId))
        {
            _memoryCacheService.Remove(userId);
        }
    }

    // ----------------------------
    // Cancellation Token Hantering
    // ----------------------------

    public async Task AddWorkflowCancellationTokenAsync(long workflowId, CancellationTokenSource cts)
    {
        // Creates the shared dictionary once; no lifetime is passed, so it never expires and
        // registered handles stay until they are removed.
        await _workflowMemoryCacheService.GetCacheOrAddNewAsync(
            WorkflowCancellationCacheKey,
            () => Task.FromResult(new WorkflowCancellationCache { CancellationTokens = new Dictionary<long, CancellationTokenSource>() }),
            null,
            false
        );

        // The entry is read again because GetCacheOrAddNewAsync returns default, not the stored
        // value, when its factory fails.
        var workflowCache = _workflowMemoryCacheService.Get(WorkflowCancellationCacheKey);

        if (workflowCache != null)
        {
            // The dictionary object itself is the lock, because it is shared by all callers and
            // Dictionary is not thread-safe.
            lock (workflowCache.CancellationTokens)
            {
                // The indexer overwrites any source already registered for the same workflow id.
                workflowCache.CancellationTokens[workflowId] = cts;
            }
        }
    }

    public Task<CancellationTokenSource?> GetWorkflowCancellationTokenAsync(long workflowId)
    {
        var workflowCache = _workflowMemoryCacheService.Get(WorkflowCancellationCacheKey);

        if (workflowCache != null)
        {
            lock (workflowCache.CancellationTokens)
            {
                if (workflowCache.CancellationTokens.TryGetValue(workflowId, out var cancellationToken))
                {
                    return Task.FromResult<CancellationTokenSource?>(cancellationToken);
                }
            }
        }

        // Returns null both when the shared dictionary was never created and when the id has no
        // source.
        return Task.FromResult<CancellationTokenSource?>(null);
    }

    public async Task<CancellationTokenSource?> TryToAddWorkflowCancellationTokenAsync(long workflowId)
    {
        // A null result tells the caller that the workflow already has a registered source.
        if (await GetWorkflowCancellationTokenAsync(workflowId) != null)
        {
            return null;
        }

        var cts = new CancellationTokenSource();

        await AddWorkflowCancellationTokenAsync(workflowId, cts);

        return cts;
    }

    public void RemoveWorkflowCancellationToken(long workflowId)
    {
        var workflowCache = _workflowMemoryCacheService.Get(WorkflowCancellationCacheKey);

        if (workflowCache != null)
        {
            lock (workflowCache.CancellationTokens)
            {
                // Only the dictionary entry is dropped, and the source object itself is left as it
                // is.
                workflowCache.CancellationTokens.Remove(workflowId);
            }
        }
    }

    public async Task CancelWorkflowRunningAsync(long workflowId)
    {
        var workflowCache = _workflowMemoryCacheService.Get(WorkflowCancellationCacheKey);

        CancellationTokenSource? cancellationToken = null;
        if (workflowCache != null)
        {
            lock (workflowCache.CancellationTokens)
            {
                // The source is only looked up under the lock and is cancelled after the lock is
                // released, so callbacks registered on its token do not run while the dictionary
                // is locked.
                workflowCache.CancellationTokens.TryGetValue(workflowId, out cancellationToken);
            }
        }

        if (cancellationToken != null)
        {
            // Cancelling leaves the entry in the dictionary, so it stays there until
            // RemoveWorkflowCancellationToken is called.
            await cancellationToken.CancelAsync();
        }
    }

    // ----------------------------
    // Intern metod f√∂r att skapa cache
    // ----------------------------

    private async Task<MasterUserCache> CreateCacheAsync(Guid userId)
    {
        var masterUserCache = new MasterUserCache();

        // Role names come from the user's assignments and are matched by name against the full
        // role list.
        var roleStrings = await _userReadService.GetRolesAsync(userId.ToString());
        var roles = (await _roleReadService.GetAllAsync()).Where(r => roleStrings.Contains(r.Name)).ToList();

        var userRolesPermissions = new HashSet<PermissionEnum>();

        foreach (var role in roles)
        {
            // Only claims of type RolePermission whose value parses as a PermissionEnum count, and
            // every other claim maps to Undefined and is filtered out.
            var permissions = (await _roleReadService.GetClaimsAsync(role.Id))
                .Select(s => s.Type == nameof(PermissionEnum.RolePermission) && Enum.TryParse(typeof(PermissionEnum), s.Value, out var permission) ? (PermissionEnum)permission : PermissionEnum.Undefined)
                .Where(p => p != PermissionEnum.Undefined)
                .ToList();

            // The HashSet keeps a permission once even when several roles grant it. For example,
            // role A granting P1 and P2 and role B granting P2 yield the list P1, P2.
            userRolesPermissions.AddRange(permissions);
        }

        masterUserCache.UserRolesPermissionList = userRolesPermissions.ToList();

        masterUserCache.AccessGroupPermissionsDict = await _databaseFactory.QueryAsync<UserGroupUser, Dictionary<long, List<PermissionEnum>>>(async (query) =>
        {
            var accessGroupPermissionsDict = new Dictionary<long, List<PermissionEnum>>();

            // Follows the user's group memberships to their access-group links and groups the role
            // ids by access group. If groups G1 and G2 both link access group 7, with role r1 and
            // with roles r1 and r2, then 7 maps to r1, r1, r2.
            var accessGroupRoleIdsDict = await query
                .Where(w => w.UserId == userId)
                .SelectMany(s => s.UserGroup.AccessGroupToUserGroups)
                .GroupBy(g => g.AccessGroupId)
                .ToDictionaryAsync(k => k.Key, v => v.Select(s => s.RoleId).ToList());

            // All roles used by any access group are fetched in one call and matched per access
            // group below.
            var distinctRoleIds = accessGroupRoleIdsDict.SelectMany(s => s.Value.Select(a => a.ToString())).Distinct().ToList();

            var accessGroupRoles = await _roleReadService.GetByIdsAsync(distinctRoleIds);

            foreach (var accessGroupRoleIds in accessGroupRoleIdsDict)
            {
                // Duplicate role ids within one access group are dropped, so in the example above
                // 7 is resolved from r1 and r2 only.
                var distinctAccessGroupRoleIds = accessGroupRoleIds.Value.Select(s => s.ToString()).Distinct().ToList();

                var accessGroupPermissions = new HashSet<PermissionEnum>();

                foreach (var roleIdString in distinctAccessGroupRoleIds)
                {
                    var role = accessGroupRoles.Find(f => f.Id == roleIdString);

                    // Claims are fetched per role for each access group, so a role linked to
                    // several access groups is queried once for each of them.
                    var permissions = (await _roleReadService.GetClaimsAsync(role.Id))
                        .Select(w => w.Type == nameof(PermissionEnum.RolePermission) && Enum.TryParse(typeof(PermissionEnum), w.Value, out var permission) ? (PermissionEnum)permission : PermissionEnum.Undefined)
                        .Where(p => p != PermissionEnum.Undefined)
                        .ToList();

                    accessGroupPermissions.AddRange(permissions);
                }

                // Each access group gets the union of the permissions of its roles, with the same
                // RolePermission filter as the user's own roles.
                accessGroupPermissionsDict.Add(accessGroupRoleIds.Key, accessGroupPermissions.ToList());
            }

            return accessGroupPermissionsDict;
        }, QueryInclude<UserGroupUser>.Define(query =>
        {
            // Loads each membership's UserGroup together with its AccessGroupToUserGroups links
            // for the SelectMany above.
            return query
                .Include(x => x.UserGroup).ThenInclude(t => t.AccessGroupToUserGroups);
        }));

        // True when at least one user group flagged UsePrivateItems lists this user as a member.
        masterUserCache.UsesPrivateItems = await _databaseFactory.QueryAsync<UserGroup, bool>(query =>
            query.AnyAsync(w => w.UsePrivateItems && w.UserGroupUsers != null && w.UserGroupUsers.Any(a => a.UserId == userId)));

        return masterUserCache;
    }
}
