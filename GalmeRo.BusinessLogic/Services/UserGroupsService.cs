/*
 * Reads and maintains user groups through a database factory, turning rows into list items whose
 * member and admin ids are upper-cased strings, looked up by name in a dictionary built from the
 * user read service. Read methods project or filter inside the factory's query callbacks. Write
 * methods run inside RunInTransactionAsync and commit before they return. The paged listing
 * applies a dynamic filter string first, then the filter's own expression, then sorting, a total
 * count and a Skip/Take page. Updating a group refreshes the user cache for its members, but only
 * when the private-items flag changes and only after the commit.
 */
using System.Linq.Dynamic.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Master.Common;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Cache;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Exceptions;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.UserAuth;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Services;

public class UserGroupsService : IUserGroupsService
{
    private readonly IMasterDatabaseFactory _databaseFactory;
    private readonly IUserReadService _userReadService;
    private readonly IMasterUserCacheService _masterUserCacheService;
    private readonly IDateTimeProvider _dateTimeProvider;

    public UserGroupsService(IMasterDatabaseFactory databaseFactory, IUserReadService userReadService, IMasterUserCacheService masterUserCacheService, IDateTimeProvider dateTimeProvider)
    {
        _databaseFactory = databaseFactory;
        _userReadService = userReadService;
        _masterUserCacheService = masterUserCacheService;
        _dateTimeProvider = dateTimeProvider;
    }

    public async Task<UserGroup> GetByIdAsync(long id)
    {
        return await _databaseFactory.GetByIdAsync<UserGroup>(id);
    }
    
    /// <summary>
    /// Builds the projection in the query and returns null when no group has this id. User ids are
    /// upper-cased so they match the keys built at the user lookup below, for example "ab12..." and
    /// "AB12..." both become "AB12...".
    /// </summary>
    public async Task<UserGroupListItem?> GetListItemByIdAsync(long id)
    {
        var userGroup = await _databaseFactory.QuerySingleAsync<UserGroup, UserGroupListItemModel?>(items =>
            items.Where(p => p.Id == id)
                .Select(p => new UserGroupListItemModel()
                {
                    Id = p.Id,
                    Name = p.Name,
                    Description = p.Description,
                    IsActiveDirectoryGroup = p.IsActiveDirectoryGroup,
                    UserIds = p.UserGroupUsers.Select(p1 => p1.UserId.ToString().ToUpper()),
                    AdminsIds = p.UserGroupAdmins.Select(a => a.UserId.ToString().ToUpper()),
                    UsePrivateItems = p.UsePrivateItems,
                    CreatedOn = p.CreatedOn,
                    ModifiedOn = p.ModifiedOn
                })
                .FirstOrDefaultAsync());
        
        if (userGroup is null)
        {
            return null;
        }
        
        // All users are loaded only after the group is found, so an unknown id costs a single
        // query. ToDictionary throws if two users share an id after upper-casing.
        var users = (await _userReadService.GetAllAsync())
            .ToDictionary(p => p.Id.ToUpper(), p => p.UserName);

        return new UserGroupListItem(userGroup, users);
    }

    /// <summary>
    /// When onlyActiveDirectory is false, the left side of the condition is true for every row, so
    /// all groups are returned. When it is true, only Active Directory groups remain. The
    /// dictionary maps each id to its DisplayName, filled in ascending id order.
    /// </summary>
    public async Task<Dictionary<long, string>> GetAllAsync(bool onlyActiveDirectory = false)
    {
        return await _databaseFactory.QueryAsync<UserGroup, Dictionary<long, string>>(async query =>
            await query
                .Where(p => onlyActiveDirectory == false || p.IsActiveDirectoryGroup)
                .OrderBy(p => p.Id)
                .ToDictionaryAsync(p => p.Id, p => p.DisplayName));
    }
    
    public async Task<List<UserGroup>> GetAdUserGroupsAsync()
    {
        return await _databaseFactory.QueryAsync<UserGroup, List<UserGroup>>(async query => await query
            .Where(item => item.IsActiveDirectoryGroup)
            .ToListAsync());
    }
    
    public async Task<ListItemsResult<UserGroupListItem>> ListAsync(UserGroupsListFilter filter, ListSortingModel[] sorters, int clientTimeZoneOffset, int skip, int take)
    {
        // The id-to-name lookup is built once, before the query callback runs, and every item on
        // the returned page uses it.
        var users = (await _userReadService.GetAllAsync())
            .ToDictionary(p => p.Id.ToUpper(), p => p.UserName);
        
        return await _databaseFactory.QueryAsync<UserGroup, ListItemsResult<UserGroupListItem>>(async records =>
        {
            var items = records
                .Select(p => new UserGroupListItemModel()
                {
                    Id = p.Id,
                    Name = p.Name,
                    Description = p.Description,
                    IsActiveDirectoryGroup = p.IsActiveDirectoryGroup,
                    UserIds = p.UserGroupUsers.Select(p1 => p1.UserId.ToString().ToUpper()),
                    AdminsIds = p.UserGroupAdmins.Select(a => a.UserId.ToString().ToUpper()),
                    UsePrivateItems = p.UsePrivateItems,
                    CreatedOn = p.CreatedOn,
                    ModifiedOn = p.ModifiedOn
                });
            
            // If there is a filter on User or Admin, we need apply it before apply other filters
            var customFilterString = ExpressionTextBuilder.GetCustomFilterString(filter, _dateTimeProvider, clientTimeZoneOffset);
            // A null or empty filter string skips the dynamic Where entirely, so only the filter's
            // expression applies.
            if (!string.IsNullOrEmpty(customFilterString))
            {
                items = items.Where(customFilterString);
            }

            items = items.Where(filter.ToExpression());
            
            // With no sorters, the method falls back to ordering by Id so that Skip and Take still
            // page in a fixed order.
            items = sorters is null || sorters.Length == 0
                ? items.OrderBy(x => x.Id)
                : items.OrderBy(sorters.ToOrdering(p => p));

            // The count is taken after filtering but before paging, so it is the total number of
            // matches. For example, with 45 matches, skip 40 and take 20, the page holds 5 items
            // and the count is 45.
            var itemsCount = await items.CountAsync();

            var result = await items
                .Skip(skip)
                .Take(take)
                .ToListAsync();
            
            return new ListItemsResult<UserGroupListItem>(result.Select(p => new UserGroupListItem(p, users)).ToList(), itemsCount);
        });
    }
    
    public async Task<List<UserGroup>> ListAsync()
    {
        return await _databaseFactory.QueryAsync<UserGroup, List<UserGroup>>(userGroups =>
            userGroups
                .OrderBy(p => p.Id)
                .ToListAsync());
    }

    /// <summary>
    /// Returns whatever Insert returned, and only once the commit has succeeded inside the
    /// transaction.
    /// </summary>
    public async Task<UserGroup> CreateAsync(UserGroup userGroup)
    {
        return await _databaseFactory.RunInTransactionAsync(async db =>
        {
            var newUserGroup = db.Insert(userGroup);
            await db.CommitAsync();
            
            return newUserGroup;
        });
    }

    public async Task UpdateAsync(UserGroup userGroup)
    {
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            // Loads the stored group in the same transaction so the edits below apply to it. A
            // missing id raises EntityNotFoundException before anything is changed.
            var sourceUserGroup = await db.GetByIdAsync<UserGroup>(userGroup.Id);
            if (sourceUserGroup is null)
                throw new EntityNotFoundException();

            // The flag must be compared before the assignment below overwrites the stored value.
            var usePrivateItemsHasChanged = sourceUserGroup.UsePrivateItems != userGroup.UsePrivateItems;

            sourceUserGroup.IsActiveDirectoryGroup = userGroup.IsActiveDirectoryGroup;
            sourceUserGroup.Name = userGroup.Name;
            sourceUserGroup.Description = userGroup.Description;
            // The admin collection is replaced by the incoming one. UserGroupUsers is not copied
            // from the input, so membership is left unchanged by this method.
            sourceUserGroup.UserGroupAdmins = userGroup.UserGroupAdmins;
            sourceUserGroup.UsePrivateItems = userGroup.UsePrivateItems;

            await db.CommitAsync();
            
            // The cache refresh runs after CommitAsync, so it sees the committed flag.
            if(usePrivateItemsHasChanged)
            {
                // Passes the ids of the group's current members. If UserGroupUsers is null, null
                // is passed.
                await _masterUserCacheService.UpdateAsync(sourceUserGroup.UserGroupUsers?.Select(p => p.UserId).ToList());
            }
        });
    }

    public async Task DeleteAsync(long id)
    {
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            // The entity fetched by id is passed straight to RemoveAsync, and the removal is
            // committed within the same transaction.
            var userGroup = await db.GetByIdAsync<UserGroup>(id);

            await db.RemoveAsync(userGroup);
            await db.CommitAsync();
        });
    }
    
    public async Task<bool> IsUserUserGroupAdmin(string userId)
    {
        // A userId that is not a GUID, for example "abc", returns false without querying.
        var isValid = Guid.TryParse(userId, out var userGuid);

        if (!isValid)
            return false;
        
        
        // Returns true if this user is an admin of any group at all, not of one particular group.
        return await _databaseFactory.QueryAsync<UserGroupAdmin, bool>(async query =>
            await query.Where(ug => ug.UserId == userGuid)
                .AnyAsync());
    }
}
