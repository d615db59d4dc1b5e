/*
 * Provides admin operations on master user accounts: a paged, searchable user list, lookup by id,
 * locking and unlocking, password reset, linking and unlinking Active Directory, Kerberos and
 * OpenID logins, full profile and role updates, and account creation and deletion. Each operation
 * first loads the user through the read service and returns a typed not-found or failed result
 * instead of throwing. Writes go through the write, lockout, user and auth services. Most
 * successful changes then refresh the master user cache and write an audit record, and lock
 * changes also write admin history, so later reads and logs reflect the change.
 */
using GalmeRo.BusinessLogic.Abstractions.Auth;
using GalmeRo.BusinessLogic.Abstractions.Cache;
using GalmeRo.BusinessLogic.Abstractions.Models.MasterAuth;
using GalmeRo.BusinessLogic.Abstractions.Models.MasterUser;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.Exceptions;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Common.UserAuth;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.ViewModels.Lists;
using UserListItem = GalmeRo.Common.ViewModels.UserListItem;
using GalmeRo.Infrastructure.UserAuth;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System.Linq;

namespace GalmeRo.BusinessLogic.Services
{
    public class UserListService : IUserListService
    {
        private readonly IMasterDatabaseFactory _databaseFactory;
        private readonly IAdminHistoryListService _adminHistoryService;
        private readonly IUserReadService _userReadService;
        private readonly IUserWriteService _userWriteService;
        private readonly IClaimService _claimService;
        private readonly IUserActivityService _userActivityService;
        private readonly IAuditService _auditService;
        private readonly IMasterUser _currentUser;
        private readonly IEmployeeCardService _employeeCardService;
        private readonly IAuthService _authService;
        private readonly IUsersService _userService;
        private readonly IMasterUserCacheService _masterUserCacheService;
        private readonly IUserSettingsService _userSettingsService;
        private readonly LdapProvider _ldapProvider;
        private readonly ActiveDirectoryProvider _adProvider;
        private readonly ISignInStateService _signInStateService;
        private readonly ILogger<UserListService> _logger;
        private readonly ILockOutManager _lockOutManager;
        /// <summary>
        /// Holds the Active Directory enabled flag, which is read from settings at most once per
        /// service instance, on first access in AddActiveDirectoryAuth, and the same task is reused
        /// afterwards. A missing setting or a value bool.TryParse rejects counts as disabled:
        /// "True" gives true, while "yes" or null gives false.
        /// </summary>
        private readonly Lazy<Task<bool>> _isActiveDirectoryEnabled;

        public UserListService(
        IMasterDatabaseFactory databaseFactory,
        IAdminHistoryListService adminHistoryService,
        IUserReadService userReadService,
        IUserWriteService userWriteService,
        IClaimService claimService,
        IUserActivityService userActivityService,
        IAuditService auditService,
        IMasterUser currentUser,
        IEmployeeCardService employeeCardService,
        IAuthService authService,
        IUsersService userService,
        IMasterUserCacheService masterUserCacheService,
        IActiveDirectorySettingsService activeDirectorySettingsService,
        LdapProvider ldapProvider,
        ActiveDirectoryProvider adProvider,
        IUserSettingsService userSettingsService,
        ISignInStateService signInStateService,
        ILogger<UserListService> logger,
        ILockOutManager lockOutManager)
        {
            _databaseFactory = databaseFactory;
            _adminHistoryService = adminHistoryService;
            _userReadService = userReadService;
            _userWriteService = userWriteService;
            _claimService = claimService;
            _userActivityService = userActivityService;
            _auditService = auditService;
            _currentUser = currentUser;
            _employeeCardService = employeeCardService;
            _authService = authService;
            _userService = userService;
            _masterUserCacheService = masterUserCacheService;
            _ldapProvider = ldapProvider;
            _adProvider = adProvider;
            _userSettingsService = userSettingsService;
            _signInStateService = signInStateService;
            _logger = logger;
            _lockOutManager = lockOutManager;
            // The settings service is not kept in a field; the lambda captures the constructor
            // parameter, so the settings lookup is deferred until the flag is first needed.
            _isActiveDirectoryEnabled = new Lazy<Task<bool>>(async () =>
            {
                var setting = await activeDirectorySettingsService.GetByTypeAsync(SettingType.ActiveDirectoryEnabled);
                return bool.TryParse(setting?.Value, out var isEnabled) && isEnabled;
            });
        }

        public async Task<ListItemsResult<UserListItem>> ListAsync(UserListFilter filterSet, ListSortingModel[] sorters, int skip, int take)
        {
            var result = await this._databaseFactory.RunCustomQueryAsync<UserListCustomQueryResultItem, ListItemsResult<UserListItem>>(async query =>
            {
                // A null SearchTerm becomes an empty string, and Contains("") matches every row,
                // so an absent search term returns all users.
                var filtered = query.Query()
                    .Where(u => u.UserName.Contains(filterSet.SearchTerm ?? string.Empty));
                // With no sorters the list falls back to ordering by user name, so Skip and Take
                // always page over a defined order and pages don't overlap or drop rows between
                // calls.
                var sorted = sorters == null || sorters.Length == 0
                    ? filtered.OrderBy(u => u.UserName)
                    : filtered.OrderBy(sorters.ToOrdering(MapSortingField));
                // Paging applies after sorting. For example, skip 20 and take 10 over 35 matches
                // returns rows 21 to 30 in sorted order.
                var items = await sorted
                    .Skip(skip).Take(take)
                    .Select(i => new UserListItem(i.Id, i.UserName, i.IsActive)
                {
                    UserFullName = i.UserFullName, 
                    Email = i.Email, 
                    LastLoginTime = i.LastLoginTime, 
                    LastPasswordChangeTime = i.LastPasswordChangeTime,
                    LastLoginIp = i.LastLoginIpAddress, 
                    UserGroupNames = i.UserGroupNames ?? new List<string>(), 
                    UserRoleNames = i.UserRoleNames ?? new List<string>(), 
                }).ToListAsync();
                // The count runs on the filtered query before Skip and Take, so it is the total
                // number of matches. In the example above it is 35 while only 10 items come back.
                return new ListItemsResult<UserListItem>(items, await filtered.CountAsync());
            });

            return result;
        }

        /// <summary>
        /// Names not in the dictionary pass through unchanged and are used directly as the sort field.
        /// </summary>
        private static string MapSortingField(string field)
        {
            // The dictionary is rebuilt on each call. It maps the list item's lastLoginIp sort key
            // to the query column LastLoginIpAddress, because the two names differ; a sorter on
            // "userName" is returned as is.
            var dictionary = new Dictionary<string, string>
            {
                { "lastLoginIp", nameof(UserListCustomQueryResultItem.LastLoginIpAddress) }
            };

            return dictionary.TryGetValue(field, out var value)
                ? value
                : field;
        }

        public async Task<UserListItem> GetByIdAsync(Guid id)
        {
            // Every user row is projected and materialized, and the filter by id then runs in
            // memory on the returned list rather than in the database query.
            var entity = (await this._databaseFactory.RunCustomQueryAsync<UserListCustomQueryResultItem, ListItemsResult<UserListItem>>(
                async query =>
                {
                    var items = await query.Query().Select(i => new UserListItem(i.Id, i.UserName, i.IsActive)
                    {
                        UserFullName = i.UserFullName,
                        Email = i.Email,
                        LastLoginTime = i.LastLoginTime,
                        LastPasswordChangeTime = i.LastPasswordChangeTime,
                        LastLoginIp = i.LastLoginIpAddress,
                        UserGroupNames = i.UserGroupNames ?? new List<string>(), 
                        UserRoleNames = i.UserRoleNames ?? new List<string>(), 
                    }).ToListAsync();
                    // The total count is just the number of loaded rows, since this query does no
                    // paging.
                    return new ListItemsResult<UserListItem>(items, items.Count);
                }))
                .Items.Where(i => i.Id == id).FirstOrDefault();
            
            // When no row has the given id, the method throws ItemNotFoundException rather than
            // returning null.
            return entity ?? throw new ItemNotFoundException($"User with Guid = {id} not found");
        }

        /// <summary>
        /// Returns UserNotFound for an unknown id and OperationFailed if any step throws; the
        /// exception itself is discarded. Steps that finished before the exception stay done.
        /// </summary>
        public async Task<UserLockoutResult> LockUser(Guid userId, string comment)
        {
            var user = await this._userReadService.FindByIdAsync(userId.ToString());

            if (user == null)
            {
                return new UserLockoutResult.UserNotFound();
            }

            try
            {
                // Locking passes false to SetLockoutEnabledAsync and UnlockUser passes true.
                // CreateUser uses the same false value for blocked users, so any change to this
                // convention has to cover all three places.
                await this._lockOutManager.SetLockoutEnabledAsync(user.Id, false);
                
                // The target user's name serves as both the acting login and the changed object
                // name, and the admin-supplied comment is recorded verbatim.
                await this._auditService.AddAuditRecord(
                    user.UserName,
                    LoggableAction.Update,
                    "Admin",
                    user.Id,
                    comment, 
                    user.UserName);
                
                // The final flag passed to AddHistory is false here and true in UnlockUser,
                // matching the block or unblock entry.
                await this._adminHistoryService.AddHistory(user, "User blocked. Comment: " + comment, false);
                
                return new UserLockoutResult.OperationSucceeded();
            }
            catch (Exception)
            {
                return new UserLockoutResult.OperationFailed();
            }
        }

        public async Task<UserLockoutResult> UnlockUser(Guid userId, string comment)
        {
            var user = await this._userReadService.FindByIdAsync(userId.ToString());

            if (user == null)
            {
                return new UserLockoutResult.UserNotFound();
            }

            try
            {
                await this._lockOutManager.SetLockoutEnabledAsync(user.Id, true);
                
                // Only unlocking refreshes the user's last action time, before the audit and
                // history records are written.
                await this._userActivityService.UpdateUserLastActionAsync(user.Id);
                await this._auditService.AddAuditRecord(
                    user.UserName,
                    LoggableAction.Update,
                    "Admin",
                    user.Id,
                    comment, 
                    user.UserName);
                
                await this._adminHistoryService.AddHistory(user, "User unblocked. Comment: " + comment, true);
                
                return new UserLockoutResult.OperationSucceeded();
            }
            catch (Exception)
            {
                return new UserLockoutResult.OperationFailed();
            }
        }

        public async Task<ChangeUserPasswordResult> UpdateUserPassword(Guid userId, string newPassword, bool passwordChangeRequired)
        {
            var user = await this._userReadService.FindByIdAsync(userId.ToString());

            if (user == null)
            {
                return new ChangeUserPasswordResult.UserNotFound();
            }
            
            // The permission check applies only when a non-admin changes their own password.
            // Admins, and any caller changing another user's password, skip it. A non-admin
            // changing their own password without ChangePasswordUpdate gets OperationForbidden
            // with a single identity error.
            if (!this._currentUser.IsAdmin &&
                user.Id == this._currentUser.Id &&
                !(await this._currentUser.HasPermissionAsync(PermissionEnum.ChangePasswordUpdate)))
            {
                return new ChangeUserPasswordResult.OperationForbidden(IdentityResult.Failed(new IdentityError
                {
                    Code = "EVVIVIO",
                    Description = $"ChangePassword - Update permission required"
                }));
            }
            
            try
            {
                // A reset token is generated and consumed at once. The new password is set without
                // checking the old one, and passwordChangeRequired is passed through to the write
                // service.
                var resetToken = await this._userWriteService.GeneratePasswordResetTokenAsync(user.Id);
                var identityResult =  await this._userWriteService.ResetPasswordAsync(user.Id, resetToken, newPassword, passwordChangeRequired);
                
                // Validation failures from the write service, such as password rules, are returned
                // with their identity errors intact. In that case no audit record is written and
                // the cache is not refreshed.
                if (!identityResult.Succeeded)
                {
                    return new ChangeUserPasswordResult.OperationFailed(identityResult);
                }
                
                await this._auditService.AddAuditRecord(
                    _currentUser.Login,
                    LoggableAction.Update,
                    Sections.Users, changedObject: user.Id,
                    comment: $"User password has been changed",
                    changedObjectName: user.UserName);

                // The cache refresh comes after the audit record, so it runs only when the reset
                // succeeded and the audit did not throw.
                await this._masterUserCacheService.UpdateAsync(userId);

                return new ChangeUserPasswordResult.PasswordChanged();
            }
            catch (Exception)
            {
                // Any exception becomes a failed result with no error entries, so callers can't
                // tell an exception apart from a result that carries no errors.
                return new ChangeUserPasswordResult.OperationFailed(IdentityResult.Failed());
            }

            
        }
        

        public async Task<MasterUserOperationResult> AddActiveDirectoryAuth(Guid userId, MasterAuthModel authData)
        {
            // The check comes before the user lookup, so with AD disabled even an unknown user id
            // reports "AD auth is not enabled".
            if (!await this._isActiveDirectoryEnabled.Value)
            {
                return CreateFailedIdentityResult("AD auth is not enabled");
            }

            var user = await this._userReadService.FindByIdAsync(userId.ToString());

            if (user == null)
            {
                return CreateFailedIdentityResult("Add AD auth failed because user was not found");
            }

            // Starts empty. If LDAP is disabled and the process is not on Windows, the dictionary
            // stays empty and every request ends with "Requested SId was not found".
            var availableAuths = new Dictionary<string, string>();

            // LDAP takes precedence: when it is enabled, the Windows AD provider is not consulted,
            // even on Windows.
            if (await this._ldapProvider.IsEnabledAsync())
            {
                availableAuths = await this._ldapProvider.GetActiveDirectoryUsersAsync();
            } else if(RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                availableAuths = await this._adProvider.GetActiveDirectoryUsersAsync();
            }

            // The requested external id must be a key in the provider's user map. The value found
            // for that key is passed to the auth service along with the id.
            if (!availableAuths.TryGetValue(authData.ExternalProviderUserId, out var value))
            {
                return CreateFailedIdentityResult("Requested SId was not found");
            }

            // The cache refresh runs before the auth service adds the login, so it happens even
            // when that call returns a failure.
            await this._masterUserCacheService.UpdateAsync(userId);

            return await this._authService.AddActiveDirectoryAuthentication(user, authData.ExternalProviderUserId, value);
        }

        public async Task<MasterUserOperationResult> AddKerberosAuth(Guid userId, MasterAuthModel authData)
        {
            var user = await this._userReadService.FindByIdAsync(userId.ToString());

            if (user == null)
            {
                return CreateFailedIdentityResult("Add Kerberos auth failed because user was not found");
            }
            // Unlike AD, no directory lookup is made: the external id is passed through unchecked,
            // after the cache refresh.
            await this._masterUserCacheService.UpdateAsync(userId);
            return await this._authService.AddKerberosAuthentication(user, authData.ExternalProviderUserId);
        }

        public async Task<MasterUserOperationResult> AddOpenIdAuth(Guid userId, MasterAuthModel authData)
        {
            var user = await this._userReadService.FindByIdAsync(userId.ToString());

            if (user == null)
            {
                return CreateFailedIdentityResult("Add OpenId auth failed because user was not found");
            }
            await this._masterUserCacheService.UpdateAsync(userId);
            return await this._authService.AddOpenIdAuthentication(user, authData.ExternalProviderUserId);
        }

        public async Task<MasterUserOperationResult> RemoveActiveDirectoryAuth(Guid userId)
        {
            var user = await this._userReadService.FindByIdAsync(userId.ToString());

            if (user == null)
            {
                return CreateFailedIdentityResult("Remove AD auth failed because user was not found");
            }
            await this._masterUserCacheService.UpdateAsync(userId);
            // The auth method is identified by the literal name "Active Directory".
            // RemoveOpenIdAuth and RemoveKerberosAuth use "OpenID" and "Kerberos" the same way, so
            // these strings must match what the auth service stores.
            return await this._authService.RemoveAuthentication(user, "Active Directory");
        }

        public async Task<MasterUserOperationResult> RemoveOpenIdAuth(Guid userId)
        {
            var user = await this._userReadService.FindByIdAsync(userId.ToString());

            if (user == null)
            {
                return CreateFailedIdentityResult("Remove OpenId auth failed because user was not found");
            }
            await this._masterUserCacheService.UpdateAsync(userId);
            return await this._authService.RemoveAuthentication(user, "OpenID");
        }

        public async Task<MasterUserOperationResult> RemoveKerberosAuth(Guid userId)
        {
            var user = await this._userReadService.FindByIdAsync(userId.ToString());

            if (user == null)
            {
                return CreateFailedIdentityResult("Remove Kerberos auth failed because user was not found");
            }
            await this._masterUserCacheService.UpdateAsync(userId);
            return await this._authService.RemoveAuthentication(user, "Kerberos");
        }

        public async Task<MasterUserOperationResult> FullUpdateUser(Guid userId, MasterUserUpdateModel model)
        {
            var user = await this._userReadService.FindByIdAsync(userId.ToString());

            if (user == null)
            {
                // A default IdentityResult has Succeeded false and no errors, so callers get a
                // failure with no message when the user is missing.
                return new MasterUserOperationResult.Failed(new IdentityResult());
            }

            user.UserName = model.UserName;
            user.Email = model.Email;
            
            // The name and email change is saved before any role work. If a later step fails, this
            // update stays in place.
            var updateResult = await this._userWriteService.UpdateAsync(user);

            if (!updateResult.Succeeded)
            {
                return new MasterUserOperationResult.Failed(updateResult);
            }

            // Roles are replaced rather than merged: every current role is removed, then the
            // model's roles are added. If adding fails, the user is left with no roles.
            var userRoles = await this._userReadService.GetRolesAsync(user.Id);
            var changeUserRolesResult = await this._userWriteService.RemoveFromRolesAsync(user.Id, userRoles);

            if (!changeUserRolesResult.Succeeded)
            {
                return new MasterUserOperationResult.Failed(changeUserRolesResult);
            }

            var addUserRolesResult = await this._userWriteService.AddToRolesAsync(user.Id, model.UserRoles);

            if (!addUserRolesResult.Succeeded)
            {
                return new MasterUserOperationResult.Failed(addUserRolesResult);
            }

            // Groups are updated after roles. No result is checked here, so a failure can only
            // surface as an exception.
            await this._userService.UpdateUserGroupsAsync(user, model.UserGroups);
            
            // The cache is refreshed by both the stored id string and the method's userId
            // argument.
            await this._masterUserCacheService.UpdateAsync(Guid.Parse(user.Id));
            await this._masterUserCacheService.UpdateAsync(userId);
            return new MasterUserOperationResult.Succeed(user);
        }

        public async Task<MasterUserOperationResult> CreateMasterUser(MasterUserModel inputUser)
        {
            var creationResult = await this.CreateUser(inputUser);

            // Both branches yield the same object, so this simply returns whatever CreateUser
            // returned.
            return creationResult is MasterUserOperationResult.Succeed result
                ? result
                : creationResult;
        }

        public async Task<MasterUserOperationResult> DeleteMasterUser(Guid userId)
        {
            var user = await this._userReadService.FindByIdAsync(userId.ToString());

            if (user == null)
            {
                return CreateFailedIdentityResult($"Could not find user with ID {userId}");
            }

            try
            {
                // The cache entry is removed before deletion starts. The remaining steps run in
                // order: user row, admin history, employee card, settings, then sign-in state.
                this._masterUserCacheService.Remove(userId.ToString());
                await this._userService.DeleteAsync(user);
                await this._adminHistoryService.DeleteHistory(user.Id);
                await this._employeeCardService.DeleteEmployeeCardAsync(userId.ToString());
                await this._userSettingsService.RemoveAsync(Guid.Parse(user.Id));
                await this._signInStateService.RegisterLogout(user.Id);
                await this.AddAuditRecord(LoggableAction.Delete, userId.ToString(), "User has been deleted", user?.UserName);

                return new MasterUserOperationResult.Succeed(user);
            }
            catch (Exception ex)
            {
                // An exception at any step is logged, and a failed-delete audit record is written.
                // Steps that finished before the exception are not reversed here. The result is a
                // failure with no error entries.
                this._logger.LogError(ex, "DeleteMasterUser failed for userId={UserId}", userId);
                await this.AddAuditRecord(
                    LoggableAction.Delete,
                    userId.ToString(),
                    "Attempt to delete the user failed", user?.UserName);

                return new MasterUserOperationResult.Failed(new IdentityResult());
            }
        }

        /// <summary>
        /// Creates the account with its password, then adds roles, groups, an optional lock, an
        /// empty employee card and a creation audit record. A failure in creation or role
        /// assignment returns early, with no rollback of the account already created.
        /// </summary>
        private async Task<MasterUserOperationResult> CreateUser(MasterUserModel model)
        {
            var user = new MasterAppUser
            {
                UserName = model.UserName,
                Email = model.Email,
            };
            
            var userCreationResult = await this._userWriteService.CreateAsync(user, model.Password, model.PasswordChangeRequired);

            if (!userCreationResult.Succeeded)
            {
                return new MasterUserOperationResult.Failed(userCreationResult);
            }

            // user.Id is read after CreateAsync, and the same id keys the roles, lockout, employee
            // card and audit record below.
            var roleAssignmentResult = await this._userWriteService.AddToRolesAsync(user.Id, model.UserRoles);

            if (!roleAssignmentResult.Succeeded)
            {
                return new MasterUserOperationResult.Failed(roleAssignmentResult);
            }
            
            await this._userService.UpdateUserGroupsAsync(user, model.UserGroups);

            // A user created with Blocked status is locked straight away, using the same false
            // flag as LockUser.
            if (model.Status == UserStatus.Blocked)
            {
                await this._lockOutManager.SetLockoutEnabledAsync(user.Id, false);
            }

            await this._employeeCardService.CreateEmptyEmployeeCardAsync(user.Id);
            
            // For roles ["Admin"] and groups ["Ops","Sales"], the comment is "User has been
            // created with roles: Admin and groups: Ops, Sales".
            var comment = "User has been created with roles: " + string.Join(", ", model.UserRoles) + " and groups: " + string.Join(", ", model.UserGroups);

            await this.AddAuditRecord(
                LoggableAction.Create,
                user.Id,
                comment, user.UserName);

            return new MasterUserOperationResult.Succeed(user);
        }

        /// <summary>
        /// Records the change under the Users section, with the current user's login as the actor.
        /// The comment and the changed object name default to empty strings.
        /// </summary>
        private async Task AddAuditRecord(
            LoggableAction action,
            string changedObjectId,
            string comment = "",
            string changedObjectName = "")
        {
            await this._auditService.AddAuditRecord(_currentUser.Login, action, Sections.Users.ToString(), changedObjectId, comment,
                changedObjectName);
        }

        /// <summary>
        /// Wraps the message in a single IdentityError with a fixed code, so the various not-found
        /// and not-enabled failures differ only in their description.
        /// </summary>
        private static MasterUserOperationResult.Failed CreateFailedIdentityResult(string message)
        {
            return new MasterUserOperationResult.Failed(IdentityResult.Failed(new IdentityError
            {
                Code = "EVVIVIO",
                Description = message
            }));
        }
    }
}
