/*
 * Manages user groups: lookup by id as an entity or as a list item, name maps, Active Directory
 * groups, paged or full listing, create, update, delete, and an admin check for a user.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IUserGroupsService
    {
        Task<UserGroup?> GetByIdAsync(long id);
        Task<UserGroupListItem?> GetListItemByIdAsync(long id);
        /// <summary>
        /// Returns a map from long id to string. onlyActiveDirectory defaults to false.
        /// </summary>
        Task<Dictionary<long, string>> GetAllAsync(bool onlyActiveDirectory = false);
        Task<List<UserGroup>> GetAdUserGroupsAsync();
        /// <summary>
        /// This overload filters, sorts and pages with skip and take, and takes the client time
        /// zone offset. The parameterless overload below returns UserGroup entities with no filter
        /// or paging.
        /// </summary>
        Task<ListItemsResult<UserGroupListItem>> ListAsync(UserGroupsListFilter filter,
                                                           ListSortingModel[] sorters,
                                                           int clientTimeZoneOffset,
                                                           int skip,
                                                           int take);
        Task<List<UserGroup>> ListAsync();
        Task<UserGroup> CreateAsync(UserGroup userGroup);
        Task UpdateAsync(UserGroup userGroup);
        Task DeleteAsync(long id);
        /// <summary>
        /// Takes the user id as a string and answers with a bool.
        /// </summary>
        Task<bool> IsUserUserGroupAdmin(string userId);
    }
}
