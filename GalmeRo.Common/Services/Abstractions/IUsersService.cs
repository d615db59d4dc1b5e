/*
 * Contract for user and access-group lookups and updates. Groups are keyed by long id and users by
 * string id as MasterAppUser; results come as select-list items for forms, and single users can be
 * fetched either asynchronously or synchronously.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using GalmeRo.Common.UserAuth;

namespace GalmeRo.Common.Services.Abstractions;

public interface IUsersService
{
    Task<Dictionary<long, string>> GetAllGroups();
    Task<List<SelectListItem>> GetCurrentUserGroupsSelectListAsync(List<long> selectedGroups = null);
    /// <summary>
    /// Two overloads resolve group names: this one takes a record's groups as a single string, the
    /// next takes a list of ids.
    /// </summary>
    Task<string[]> GetGroupNamesByIds(string recordGroups);
    Task<string[]> GetGroupNamesByIds(List<long> groupIds);
    Task<string> GetUserIdByName(string userName);
    Task<MasterAppUser?> GetUserAsync(string id);
    MasterAppUser? GetUser(string id);
    Task<Dictionary<string, string>> GetUserNamesByIdsDictionary();
    Task<Dictionary<string, List<string>>> GetAllUsersGroupsAsync();
    Task<List<long>> GetUserGroupsAsync(MasterAppUser user);
    Task UpdateUserGroupsAsync(MasterAppUser user, List<long> userGroups);
    Task UpdateUserGroupAsync(List<Guid> users, long groupId);
    Task DeleteAsync(MasterAppUser user);
    Task<int> GetUsersCountAsync(CancellationToken cancellationToken = default);
}
