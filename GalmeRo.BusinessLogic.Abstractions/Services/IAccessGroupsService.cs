/*
 * Access group management: paged and unpaged listing, create, read, update, delete and an
 * existence check, plus editing the user-group and agent-group links of one group. Every per-group
 * call takes the group's long id.
 */
using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.BusinessLogic.Abstractions.Models.AccessGroups;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

public interface IAccessGroupsService
{
    /// <summary>
    /// skip and take choose the page, and sorters is an array, so several sort keys can be passed
    /// at once.
    /// </summary>
    Task<ListItemsResult<AccessGroupListItem>> ListAllAsync(AccessGroupListFilter filter,
       ListSortingModel[] sorters, int clientTimeZoneOffset, int skip, int take);
	/// <summary>
	/// Returns group ids mapped to one string each, with no filter or paging.
	/// </summary>
	Task<Dictionary<long, string>> ListAsync();
	Task<AccessGroup> CreateAsync(AccessGroup group);
    Task<AccessGroup> FindAsync(long id);
    Task<AccessGroup> FindWithUserGroupsAsync(long id);
    Task<GroupDetailsModel> GetGroupDetailsAsync(long id);
	Task UpdateAsync(AccessGroup group);
    /// <summary>
    /// Unlike UpdateAsync, deletion reports its outcome as an AccessGroupDeleteResult value.
    /// </summary>
    Task<AccessGroupDeleteResult> DeleteAsync(long id);
    Task<bool> CheckIfExistsAsync(long id);
	/// <summary>
	/// The list form carries no role, while adding or editing a single link below takes a role
	/// Guid.
	/// </summary>
	Task EditUserGroupsAsync(long id, List<long> userGroupIds);
	Task AddAccessGroupUserGroupAsync(long id, long userGroupId, Guid roleId);
	Task EditUserGroupAsync(long id, long userGroupId, Guid roleId);
	Task DeleteUserGroupAsync(long id, long userGroupId);
	Task EditAgentGroupsAsync(long id, List<long> agentGroupIds);
}
