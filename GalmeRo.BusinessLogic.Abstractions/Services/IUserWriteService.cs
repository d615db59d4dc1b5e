/*
 * Writes user data using ASP.NET Core Identity result types. Most methods take the user id as a
 * string and return an IdentityResult. The exceptions are create and update, which take a
 * MasterAppUser, the reset token generator, which returns a string, and the password check, which
 * returns a bool.
 */
using Microsoft.AspNetCore.Identity;
using GalmeRo.Common.UserAuth;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IUserWriteService
    {
        /// <summary>
        /// passwordChangeRequired defaults to true on create, but to false on change and reset.
        /// </summary>
        Task<IdentityResult> CreateAsync(MasterAppUser user, string password, bool passwordChangeRequired = true);
        Task<IdentityResult> UpdateAsync(MasterAppUser user);
        Task<IdentityResult> DeleteAsync(string userId);
        Task<IdentityResult> ChangePasswordAsync(string userId, string currentPassword, string newPassword, bool passwordChangeRequired = false);
        /// <summary>
        /// Needs a reset token such as one produced by GeneratePasswordResetTokenAsync.
        /// </summary>
        Task<IdentityResult> ResetPasswordAsync(string userId, string token, string newPassword, bool passwordChangeRequired = false);
        Task<IdentityResult> AddToRoleAsync(string userId, string roleName);
        Task<IdentityResult> AddToRolesAsync(string userId, IEnumerable<string> roleNames);
        Task<IdentityResult> RemoveFromRoleAsync(string userId, string roleName);
        Task<IdentityResult> RemoveFromRolesAsync(string userId, IEnumerable<string> roleNames);
        Task<IdentityResult> SetLockoutEnabledAsync(string userId, bool enabled);
        /// <summary>
        /// lockoutEnd is nullable. In ASP.NET Core Identity, a null end means the user is not
        /// locked out.
        /// </summary>
        Task<IdentityResult> SetLockoutEndAsync(string userId, DateTimeOffset? lockoutEnd);
        /// <summary>
        /// AccessFailedAsync counts one failed attempt and ResetAccessFailedCountAsync clears the
        /// count. IUserReadService.GetAccessFailedCountAsync reads it.
        /// </summary>
        Task<IdentityResult> AccessFailedAsync(string userId);
        Task<IdentityResult> ResetAccessFailedCountAsync(string userId);
        /// <summary>
        /// Adding takes a whole UserLoginInfo, while removal takes the provider and key separately,
        /// the same pair used by IUserReadService.FindByLoginAsync.
        /// </summary>
        Task<IdentityResult> AddLoginAsync(string userId, UserLoginInfo loginInfo);
        Task<IdentityResult> RemoveLoginAsync(string userId, string loginProvider, string providerKey);
        Task<string> GeneratePasswordResetTokenAsync(string userId);
        Task<bool> CheckPasswordAsync(string userId, string password);
    }
}
