/*
 * Manages user accounts from the list view. It pages and fetches users by Guid, locks and unlocks
 * them with a comment, and updates passwords. It also creates, updates and deletes users, and adds
 * or removes Active Directory, Kerberos and OpenID authentication.
 */
using GalmeRo.BusinessLogic.Abstractions.Models.MasterAuth;
using GalmeRo.BusinessLogic.Abstractions.Models.MasterUser;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.ViewModels.Lists;
using UserListItem = GalmeRo.Common.ViewModels.UserListItem;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IUserListService
    {
        Task<ListItemsResult<UserListItem>> ListAsync(UserListFilter filterSet, ListSortingModel[] sorters, int skip, int take);
        Task<UserListItem?> GetByIdAsync(Guid id);

        #region Brute-Force

        /// <summary>
        /// Lock and unlock both take a comment and return a UserLockoutResult.
        /// </summary>
        Task<UserLockoutResult> LockUser(Guid userId, string comment);
        Task<UserLockoutResult> UnlockUser(Guid userId, string comment);

        #endregion
        /// <summary>
        /// Returns a ChangeUserPasswordResult, and passwordChangeRequired lets the caller flag that
        /// the password must be changed again.
        /// </summary>
        Task<ChangeUserPasswordResult> UpdateUserPassword(Guid userId, string currentPassword, bool passwordChangeRequired);

        Task<MasterUserOperationResult> CreateMasterUser(MasterUserModel inputUser);
        Task<MasterUserOperationResult> FullUpdateUser(Guid userId, MasterUserUpdateModel model);

        /// <summary>
        /// Each Add method takes a MasterAuthModel, while each Remove method needs only the user's
        /// Guid. All of them return a MasterUserOperationResult.
        /// </summary>
        Task<MasterUserOperationResult> AddActiveDirectoryAuth(Guid userId, MasterAuthModel authData);
        Task<MasterUserOperationResult> AddKerberosAuth(Guid userId, MasterAuthModel authData);

        Task<MasterUserOperationResult> AddOpenIdAuth(Guid userId, MasterAuthModel authData);
        Task<MasterUserOperationResult> RemoveActiveDirectoryAuth(Guid userId);
        Task<MasterUserOperationResult> RemoveOpenIdAuth(Guid userId);
        Task<MasterUserOperationResult> RemoveKerberosAuth(Guid userId);

        Task<MasterUserOperationResult> DeleteMasterUser(Guid userId);
    }
}
