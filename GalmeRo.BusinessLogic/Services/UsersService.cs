/*
 * Manages user-to-group membership and user lookups. Group, settings and access-group rows go
 * through a transactional database factory, while user records go through separate read and write
 * services. Membership updates run in one transaction: they read the current rows, insert the
 * missing pairs, remove the surplus and commit. Group names are resolved from the full
 * access-group table, and the select-list builder also asks the injected current user which groups
 * it may pick.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Mvc.Rendering;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Common.UserAuth;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GalmeRo.BusinessLogic.Services;

public class UsersService : IUsersService
{
    private readonly IMasterDatabaseFactory _databaseFactory;
    private readonly IUserReadService _userReadService;
    private readonly IUserWriteService _userWriteService;
    private readonly ILogger<IUsersService> _logger;
    private readonly IMasterUser _user;

    public UsersService(
        IMasterDatabaseFactory databaseFactory,
        IUserReadService userReadService,
        IUserWriteService userWriteService,
        ILogger<UsersService> logger,
        IMasterUser user)
    {
        _databaseFactory = databaseFactory;
        _userReadService = userReadService;
        _userWriteService = userWriteService;
        _logger = logger;
        _user = user;
    }

    public async Task UpdateUserGroupsAsync(MasterAppUser user, List<long> userGroups)
    {
        // User ids are held as GUID strings, so Guid.Parse throws FormatException before any
        // database work if Id is not a valid GUID.
        var userGuid = Guid.Parse(user.Id);
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            var currentUserGroups = await db.FindAll<UserGroupUser>(p => p.UserId == userGuid).ToListAsync();
            List<UserGroupUser> groupsToInsert;
            // A null list means the user ends up in no groups: nothing is inserted, and every
            // current membership is removed below.
            if (userGroups != null)
            {
                // This takes the set difference against existing ids: for example, wanted [1,2,5]
                // with current [2,3] inserts 1 and 5. Except also drops duplicates in the input.
                groupsToInsert = userGroups.Except(currentUserGroups.Select(p => p.UserGroupId)).Select(p => new UserGroupUser
                {
                    UserId = userGuid,
                    UserGroupId = p
                }).ToList();
            }
            else
            {
                groupsToInsert = new List<UserGroupUser>();
            }
            db.InsertRange(groupsToInsert);

            // Continuing the example, current group 3 is not wanted and is removed, while 2 is
            // neither inserted nor removed, so unchanged rows are left alone.
            db.RemoveRange(userGroups != null
                ? currentUserGroups.Where(p => !userGroups.Contains(p.UserGroupId)).ToList()
                : currentUserGroups);
            await db.CommitAsync();
        });
    }

    /// <summary>
    /// This is the same insert-missing, remove-surplus sync as UpdateUserGroupsAsync, but from the
    /// group side: the list becomes the exact membership of groupId.
    /// </summary>
    public async Task UpdateUserGroupAsync(List<Guid> users, long groupId)
    {
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            var currentUsers = await db.FindAll<UserGroupUser>(p => p.UserGroupId == groupId).ToListAsync();

            db.InsertRange(users.Except(currentUsers.Select(p => p.UserId)).Select(p => new UserGroupUser
            {
                UserId = p,
                UserGroupId = groupId
            }).ToList());

            db.RemoveRange(currentUsers.Where(p => !users.Contains(p.UserId)).ToList());

            await db.CommitAsync();
        });
    }

    public async Task<List<long>> GetUserGroupsAsync(MasterAppUser user)
    {
        var userId = Guid.Parse(user.Id);
        return await _databaseFactory.QueryAsync<UserGroupUser, List<long>>(async userGroups => await userGroups.Where(p => p.UserId == userId).Select(p => p.UserGroupId).ToListAsync());
    }

    public async Task DeleteAsync(MasterAppUser user)
    {
        var userId = Guid.Parse(user.Id);
        // Group memberships and settings are removed and committed in one transaction before the
        // user record itself is deleted through the write service.
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            var userGroups = await db.FindAll<UserGroupUser>(p => p.UserId == userId).ToListAsync();
            db.RemoveRange(userGroups);
            var userSettings = await db.FindAll<UserSettings>(p => p.UserId == userId).ToListAsync();
            db.RemoveRange(userSettings);
            await db.CommitAsync();
        });
        await _userWriteService.DeleteAsync(user.Id);
    }

    public async Task<string> GetUserIdByName(string userName)
    {
        // Lookup is best effort: a null or empty name, a missing user or a failed query all return
        // the input name unchanged, and query errors are logged rather than thrown.
        if (string.IsNullOrEmpty(userName))
        {
            return userName;
        }
        MasterAppUser? user = null;
        try
        {
            user = await _userReadService.FindByNameAsync(userName);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "An error occured while retrieving user data from database");
        }
        if (user != null)
        {
            return user.Id;
        }
        return userName;
    }

    public async Task<MasterAppUser?> GetUserAsync(string id)
    {
        return await _userReadService.FindByIdAsync(id);
    }

    public MasterAppUser GetUser(string id)
    {
        // Blocks the calling thread until the async lookup completes.
        return _userReadService.FindByIdAsync(id).GetAwaiter().GetResult();
    }

    public async Task<Dictionary<string, string>> GetUserNamesByIdsDictionary()
    {
        var users = await _userReadService.GetAllAsync();
        // ToDictionary throws if two users share an Id.
        return users.ToDictionary(k => k.Id, v => v.UserName);
    }

    public async Task<Dictionary<string, List<string>>> GetAllUsersGroupsAsync()
    {
        // Rows whose group is null are skipped. Keys are user GUIDs as strings, and each value
        // lists the display names of that user's groups, loaded through the Include.
        return await _databaseFactory.QueryAsync<UserGroupUser, Dictionary<string, List<string>>>(async userGroups =>
            await userGroups
                .Where(x => x.UserGroup != null)
                .GroupBy(p => p.UserId)
                .ToDictionaryAsync(p => p.Key.ToString(), p => p.Select(p1 => p1.UserGroup.DisplayName).ToList()),
            QueryInclude<UserGroupUser>.Define(x => x.Include(i => i.UserGroup)));
    }

    public async Task<List<SelectListItem>> GetCurrentUserGroupsSelectListAsync(List<long> selectedGroups = null)
    {
        var allGroups = await _databaseFactory.QueryAsync<AccessGroup, Dictionary<long, string>>(async groups =>
                await groups
                    .OrderBy(o => o.Id)
                    .ToDictionaryAsync(k => k.Id, v => v.Name));
        // Only the keys are used: they are the ids of the groups available to the current user.
        var currentUserGroupsIds = (await _user.ListAvailableGroupsAsync()).Select(x => x.Key);
        List<SelectListItem> items = new();
        foreach (var group in allGroups)
        {
            var selectItem = new SelectListItem
            {
                Value = group.Key.ToString(),
                Text = group.Value,
                Disabled = !_user.IsAdmin && !currentUserGroupsIds.Contains(group.Key),
                Selected = selectedGroups != null && selectedGroups.Contains(group.Key)
            };
            items.Add(selectItem);
        }
        return items;
    }

    public async Task<string[]> GetGroupNamesByIds(string recordGroups)
    {
        if (string.IsNullOrEmpty(recordGroups))
        {
            return [];
        }

        // Input like "3,7" becomes [3,7], and long.Parse throws on a non-numeric or empty segment
        // such as the one in "3,,7".
        var groupIds = recordGroups.Split(",").Select(long.Parse).ToList();
        return await GetGroupNamesByIds(groupIds);
    }

    public async Task<string[]> GetGroupNamesByIds(List<long> groupIds)
    {
        if (groupIds == null || groupIds.Count == 0)
        {
            return [];
        }

        // Unknown ids are dropped, and the names follow the dictionary's order rather than the
        // order of groupIds.
        var resultGroupNames = (await GetAllGroups()).Where(w => groupIds.Contains(w.Key)).Select(s => s.Value);
        return resultGroupNames.ToArray();
    }

    public async Task<Dictionary<long, string>> GetAllGroups()
    {
        return await _databaseFactory.QueryAsync<AccessGroup, Dictionary<long, string>>(async groups =>
                await groups
                    .OrderBy(o => o.Id)
                    .ToDictionaryAsync(k => k.Id, v => v.Name));
    }

    public async Task<int> GetUsersCountAsync(CancellationToken cancellationToken = default)
    {
        // Counts by fetching the full user list from the read service.
        return (await _userReadService.GetAllAsync()).Count;
    }
}
