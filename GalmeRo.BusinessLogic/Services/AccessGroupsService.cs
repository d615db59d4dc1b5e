using System.Linq.Dynamic.Core;
using GalmeRo.BusinessLogic.Abstractions.Models.AccessGroups;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.BusinessLogic.Specifications.Groups;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.ViewModels.Lists;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.BusinessLogic.Abstractions.Models;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalmeRo.Common.Infrastructure.CustomQueries;
using GalmeRo.BusinessLogic.Abstractions.Cache;
using GalmeRo.Common.Filters;
using GalmeRo.BusinessLogic.Services;
using GalmeRo.Common.UserAuth;

namespace GalmeRo.BusinessLogic.Services
{
    /// <summary>
    /// Class <c>AccessGroupsService</c> implements <c>IAccessGroupsService</c> interface.
    /// </summary>
    public class AccessGroupsService : IAccessGroupsService
    {
        protected readonly IMasterDatabaseFactory DatabaseFactory;
        private readonly IRoleReadService _roleReadService;
        private readonly ILogger<IAccessGroupsService> _logger;
        private readonly IMasterUserCacheService _masterUserCacheService;

        /// <summary>
        /// This class constructor initializes all services that are required by it.
        /// </summary>
        /// <param name="databaseFactory">Service for accessing and managing the database.</param>
        /// <param name="roleReadService">Exposes read operations for <see cref="GalmeRo.Common.UserAuth.MasterAppRole"/> data.</param>
        /// <param name="logger">Service for any logging.</param>
        public AccessGroupsService(IMasterDatabaseFactory databaseFactory, IRoleReadService roleReadService, ILogger<AccessGroupsService> logger, IMasterUserCacheService masterUserCacheService)
        {
            DatabaseFactory = databaseFactory;
            _roleReadService = roleReadService;
            _logger = logger;
            _masterUserCacheService = masterUserCacheService;
        }

        /// <summary>
        /// The method gets an ordered and filtered list of the <c>AccessGroupListItems</c> based on the input hits.
        /// </summary>
        /// <param name="filter">The criteria for filtering the list result.</param>
        /// <param name="sorters">Criteria for sorting the list result.</param>
        /// <param name="clientTimeZoneOffset">The timezone offset from the client(browser).</param>
        /// <param name="skip">Number of *Count* elements to skip</param>
        /// <param name="take">Number of elements to take from the data set</param>
        /// <returns>ListItemsResult<AccessGroupListItem>.</returns>
        public async Task<ListItemsResult<AccessGroupListItem>> ListAllAsync(AccessGroupListFilter filter, ListSortingModel[] sorters, int clientTimeZoneOffset, int skip, int take)
        {
            return await DatabaseFactory.RunCustomQueryAsync(
                async (ICustomDataQueryProvider<AccessGroupCustomQueryResultItem> queryProvider) =>
                {
                    IQueryable<AccessGroupCustomQueryResultItem> groupsList = queryProvider.Query();

                    // The text filter is applied only when the builder returns something; an empty
                    // string adds no condition. The expression filter on the next step is always
                    // applied as well.
                    string filterString = AccessGroupListExpressionTextBuilder.GetCustomFilterString(filter, clientTimeZoneOffset);
                    if (!string.IsNullOrEmpty(filterString))
                    {
                        groupsList = groupsList.Where(filterString);
                    }

                    groupsList = groupsList.Where(filter.ToExpression());


                    // Without sorters, the list is ordered by Id so that Skip and Take page over a
                    // fixed order and pages do not overlap or drop rows.
                    if (sorters == null || sorters.Length == 0)
                    {
                        groupsList = groupsList.OrderBy(x => x.Id);
                    }
                    else
                    {
                        // Each sorter field goes through MapSortingField first, so camelCase names
                        // from the client reach the PascalCase properties of the query result.
                        groupsList = groupsList.OrderBy(sorters.ToOrdering(MapSortingField));
                    }

                    // Records are read before the count, and both run on the same filtered and
                    // ordered query, so the count is the full filtered total and not just the size
                    // of the page. For example, with skip 20, take 10 and 57 matches, the result
                    // holds 10 items and a count of 57.
                    List<AccessGroupCustomQueryResultItem> records = await groupsList.Skip(skip).Take(take).ToListAsync();
                    int count = await groupsList.CountAsync();

                    return new ListItemsResult<AccessGroupListItem>(records.Select(x =>
                        {
                            return new AccessGroupListItem(x);
                        }
                    ).ToList(), count);
                },
                null
            );
        }

        /// <summary>
        /// The method gets mapping of column names.
        /// </summary>
        string MapSortingField(string field)
        {
            var mapping = new Dictionary<string, string>(StringComparer.Ordinal)
            {
                // camelCase - PascalCase pairs
                {"name", "Name"},
                {"description", "Description"}
            };

            // A null, empty or unknown field is handed back unchanged. It must then already be a
            // valid property name, or the ordering cannot be built.
            if (string.IsNullOrEmpty(field) || !mapping.TryGetValue(field, out var mappedValue))
            {
                return field; // identity fallback
            }

            return mappedValue;
        }

        /// <summary>
        /// Gets a list.
        /// </summary>
        /// <returns>Dictionary of access group names by id.</returns>
        public async Task<Dictionary<long, string>> ListAsync()
        {
            IEnumerable<AccessGroup> result =
                        await DatabaseFactory.QueryAsync<AccessGroup>(async query => await query.ToListAsync());
            // ToDictionary keys on Id, so every group's name comes back keyed by its id.
            return result.ToDictionary(k => k.Id, v => v.Name);
        }

        /// <summary>
        /// Creates a record according to AccessGroup model.
        /// </summary>
        /// <param name="group">The model of the record that we want to be created.</param>
        /// <returns></returns>
        public virtual async Task<AccessGroup> CreateAsync(AccessGroup group)
        {
            return await DatabaseFactory.RunInTransactionAsync(
                async (IMasterDataBase db) =>
                {
                    // The entity returned from Insert is returned only after the commit, so any
                    // values the store generates have been applied to it by then.
                    var newGroup = db.Insert(group);
                    await db.CommitAsync();
                    return newGroup;
                });
        }

        /// <summary>
        /// Gets a record by id.
        /// </summary>
        /// <param name="id">The unique identifier.</param>
        /// <returns>Task<AccessGroup>.</returns>
        public async Task<AccessGroup> FindAsync(long id)
        {
            return await DatabaseFactory.GetByIdAsync<AccessGroup>(id);
        }

        /// <summary>
        /// Gets a record by identifier with user groups.
        /// </summary>
        /// <param name="id">The unique identifier.</param>
        /// <returns>Task&lt;AccessGroup&gt;.</returns>
        public async Task<AccessGroup> FindWithUserGroupsAsync(long id)
        {
            return await DatabaseFactory.QuerySingleAsync<AccessGroup>(
                q => q.FirstAsync(f => f.Id == id),
                QueryInclude<AccessGroup>.Define(q => q.Include(i => i.UserGroups).Include(i => i.AccessGroupToUserGroups)));
        }

        /// <summary>
        /// Gets a record by identifier with user groups.
        /// </summary>
        /// <param name="id">The unique identifier.</param>
        /// <returns>Task&lt;GroupDetailsModel&gt;.</returns>
        public async Task<GroupDetailsModel> GetGroupDetailsAsync(long id)
        {
            return await DatabaseFactory.QuerySingleAsync<AccessGroup, GroupDetailsModel>(
                 async query =>
                 {

                     AccessGroup? result = await query.Include(p => p.UserGroups).Include(p => p.AccessGroupToUserGroups)
                         .SingleOrDefaultAsync(p => p.Id == id);
                     // An unknown id gives null here instead of an exception, unlike
                     // FindWithUserGroupsAsync, which uses FirstAsync and throws.
                     if (result == null)
                     {
                         return null;
                     }

                     // All roles are read once, after the group is found, so each user group's
                     // role is looked up in memory and not by a query per entry.
                     List<MasterAppRole> roles = await _roleReadService.GetAllAsync();

                     List<UserGroupDetailsModel> userGroups = result.UserGroups.Select(s =>
                    {
                        // Every user group in the navigation is expected to have a matching join
                        // row. First throws if one is missing.
                        var roleId = result.AccessGroupToUserGroups.First(r => r.UserGroupId == s.Id).RoleId;
                        return new UserGroupDetailsModel()
                        {
                            Id = s.Id,
                            Name = s.Name,
                            RoleName = roleId != Guid.Empty ? roles.First(f => f.Id == roleId.ToString()).Name : string.Empty
                        };
                    }).ToList();

                     GroupDetailsModel model = new GroupDetailsModel
                     {
                         AccessGroup = result,
                         UserGroups = userGroups,
                         AgentGroups = result.AgentGroups
                     };

                     return model;
                 });
        }

        /// <summary>
        /// Updates an existing record with data from a submitted model.
        /// </summary>
        /// <param name="group">The model with the updated data.</param>
        /// <returns>Task.</returns>
        public virtual async Task UpdateAsync(AccessGroup group)
        {
            await DatabaseFactory.RunInTransactionAsync(
                async db =>
                {
                    var g = await db.GetByIdAsync<AccessGroup>(group.Id);
                    // Only Name and Description are copied. Membership and other fields of the
                    // submitted model are left as they are. An unknown id fails at this step.
                    g.Name = group.Name;
                    g.Description = group.Description;
                    await db.CommitAsync();
                });
        }

        /// <summary>
        /// Deletes a record by id.
        /// </summary>
        /// <param name="id">The unique identifier.</param>
        /// <returns>The deletion summary.</returns>
        public virtual async Task<AccessGroupDeleteResult> DeleteAsync(long id)
        {
            return await DatabaseFactory.RunInTransactionAsync(
                async db =>
                {
                    // The group is loaded before the dependency check, so the id used in both log
                    // messages comes from the loaded entity.
                    var accessGroup = await db.GetByIdAsync<AccessGroup>(id);

                    // The dependency summary comes from a separate custom query for this access
                    // group, not from db. FirstAsync throws when that query has no row for the id.
                    var updateResult = await DatabaseFactory.RunCustomQueryAsync<AccessGroupDeleteResult, AccessGroupDeleteResult>(
                        async queryProvider =>
                        {
                            return await queryProvider.Query().FirstAsync(f => f.AccessGroupId == id);
                        }
                    );

                    // Only a summary with no dependencies lets the group be removed. Otherwise
                    // nothing is written and the summary is still returned, so the caller can tell
                    // a refusal from a success.
                    if (updateResult.HasAnyDependencies == false)
                    {
                        db.Remove(accessGroup);
                        await db.CommitAsync();
                        _logger.LogInformation("AccessGroup {AccessGroupId} successfully deleted.", accessGroup.Id);
                    }
                    else
                    {
                        _logger.LogInformation("AccessGroup {AccessGroupId} has dependencies and cannot be deleted.", accessGroup.Id);
                    }

                    return updateResult;
                });
        }

        /// <summary>
        /// Checks if an access group exists.
        /// </summary>
        /// <param name="id">The unique identifier.</param>
        /// <returns>System.Boolean.</returns>
        public async Task<bool> CheckIfExistsAsync(long id)
        {
            return await DatabaseFactory.HasAnyAsync<AccessGroup>(x => x.Id == id);
        }

        /// <summary>
        /// Edits a the UserGroups of an existing record by id.
        /// </summary>
        /// <param name="id">The unique identifier.</param>
        /// <param name="userGroupIds">The user groups.</param>
        /// <returns>Task.</returns>
        public async Task EditUserGroupsAsync(long id, List<long> userGroupIds)
        {
            await DatabaseFactory.RunInTransactionAsync(
                async db =>
                {
                    var group = await db.GetByIdAsync<AccessGroup>(id);

                    // Links whose ids are not in userGroupIds are removed first, so an empty list
                    // clears every user group. Only ids still missing are added after that.
                    group.UserGroups.RemoveAll(p => !userGroupIds.Contains(p.Id));

                    if (userGroupIds.Any())
                    {
                        // Except also removes duplicates, so an id repeated in the input is added
                        // at most once. Ids with no UserGroup row are skipped without an error,
                        // because FindAll only returns rows that exist.
                        var userGroupsToAddIds = userGroupIds.Except(group.UserGroups.Select(p => p.Id)).ToList();
                        var userGroupsToAdd = await db.FindAll<UserGroup>(p => userGroupsToAddIds.Contains(p.Id)).ToListAsync();
                        group.UserGroups.AddRange(userGroupsToAdd);
                    }

                    await db.CommitAsync();
                });
        }

        /// <summary>
        /// Adds a <see cref="UserGroup"/> to an existing access group.
        /// </summary>
        /// <param name="id">The unique identifier.</param>
        /// <param name="userGroupId">The user groups.</param>
        /// /// <param name="roleId">The role of the user group in the access group.</param>
        /// <returns>Task.</returns>
        public async Task AddAccessGroupUserGroupAsync(long id, long userGroupId, Guid roleId)
        {
            await DatabaseFactory.RunInTransactionAsync(
                async db =>
                {
                    // If the pair is already linked, nothing is done: the existing role stays as
                    // it is and the cache is not refreshed.
                    var item = await db.FindAsync<AccessGroupToUserGroup>(f => f.AccessGroupId == id && f.UserGroupId == userGroupId);
                    if (item == null)
                    {
                        db.Insert(new AccessGroupToUserGroup()
                        {
                            AccessGroupId = id,
                            UserGroupId = userGroupId,
                            RoleId = roleId
                        });
                        await db.CommitAsync();

                        // The cache is refreshed only after the commit, so the users' cached data
                        // is rebuilt from the stored membership.
                        await UpdateRelatedUsersCacheAsync(userGroupId);
                    }
                }
            );
        }

        /// <summary>
        /// Edits a record.
        /// </summary>
        /// <param name="id">The unique identifier.</param>
        /// <param name="userGroupId">The user groups.</param>
        /// /// <param name="roleId">The role of the user group in the access group.</param>
        /// <returns>Task.</returns>
        public async Task EditUserGroupAsync(long id, long userGroupId, Guid roleId)
        {
            await DatabaseFactory.RunInTransactionAsync(
                async db =>
                {
                    var accessGroup = await db.GetByIdAsync<AccessGroup>(id);
                    // Nothing happens when the user group is not in this access group. If it is, a
                    // join row is assumed to exist for it, and the null-forgiving Find
                    // dereferences that row.
                    if (accessGroup.UserGroups.Find(f => f.Id == userGroupId) != null)
                    {
                        accessGroup.AccessGroupToUserGroups.Find(w => w.AccessGroupId == id && w.UserGroupId == userGroupId)!.RoleId = roleId;
                        await db.CommitAsync();

                        await UpdateRelatedUsersCacheAsync(userGroupId);
                    }
                }
            );
        }


        /// <summary>
        /// Deletes an existing user group from the access group
        /// </summary>
        /// <param name="id">The unique identifier.</param>
        /// <param name="userGroupId">The user groups.</param>
        /// <returns>Task.</returns>
        public async Task DeleteUserGroupAsync(long id, long userGroupId)
        {
            await DatabaseFactory.RunInTransactionAsync(
               async db =>
               {
                   var group = await db.GetByIdAsync<AccessGroup>(id);
                   // If the user group is not linked, Find returns null and Remove is given null.
                   // The cache for that user group's users is refreshed in any case.
                   var userGroup = group.UserGroups.Find(f => f.Id == userGroupId);

                   group.UserGroups.Remove(userGroup!);

                   await db.CommitAsync();

                   await UpdateRelatedUsersCacheAsync(userGroupId);
               });
        }

        /// <summary>
        /// Takes every user directly in the given user group and refreshes their cached data in one
        /// call. This runs after each change to that group's membership or role in an access group.
        /// </summary>
        private async Task UpdateRelatedUsersCacheAsync(long userGroupId)
        {
            var guids = await DatabaseFactory.QueryAsync<UserGroupUser, List<Guid>>(
                async query => await query.Where(w => w.UserGroupId == userGroupId)
                    .Select(s => s.UserId)
                    .ToListAsync()
            );

            await _masterUserCacheService.UpdateAsync(guids);
        }

        /// <summary>
        /// Edits an existing record.
        /// </summary>
        /// <param name="id">The unique identifier.</param>
        /// <param name="agentGroupIds">The agent groups.</param>
        /// <returns>Task.</returns>
        public async Task EditAgentGroupsAsync(long id, List<long> agentGroupIds)
        {
            await DatabaseFactory.RunInTransactionAsync(
                async db =>
                {
                    var accessGroup = await db.GetByIdAsync<AccessGroup>(id);

                    // Like the user group edit: unlisted agent groups are removed first, an empty
                    // list clears them all, and only ids that exist and are not yet linked are
                    // added. No user cache is refreshed here.
                    accessGroup.AgentGroups.RemoveAll(p => !agentGroupIds.Contains(p.Id));

                    if (agentGroupIds.Any())
                    {
                        List<long> agentGroupsToAddIds = agentGroupIds.Except(accessGroup.AgentGroups.Select(p => p.Id)).ToList();
                        List<AgentGroup> agentGroupsToAdd = await db.FindAll<AgentGroup>(p => agentGroupsToAddIds.Contains(p.Id)).ToListAsync();
                        accessGroup.AgentGroups.AddRange(agentGroupsToAdd);
                    }

                    await db.CommitAsync();
                });
        }
    }
}
