/*
 * Reads MasterAppUser records by id, name, email, external login, claim or role. It also reads a
 * user's roles, all users, the failed access count, and the user behind a ClaimsPrincipal.
 */
using System.Security.Claims;
using GalmeRo.Common.UserAuth;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IUserReadService
    {
        Task<MasterAppUser?> FindByIdAsync(string userId);
        Task<MasterAppUser?> FindByNameAsync(string userName);
        Task<MasterAppUser?> FindByEmailAsync(string email);
        Task<MasterAppUser?> FindByLoginAsync(string loginProvider, string providerKey);
        /// <summary>
        /// The roles list and the claim and role user lists are nullable, while GetAllAsync always
        /// returns a list.
        /// </summary>
        Task<List<string>?> GetRolesAsync(string userId);
        Task<IList<MasterAppUser>?> GetUsersForClaimAsync(Claim claim);
        Task<IList<MasterAppUser>?> GetUsersInRoleAsync(string roleName);
        Task<List<MasterAppUser>> GetAllAsync();
        Task<int> GetAccessFailedCountAsync(string userId);
        Task<MasterAppUser?> GetUserAsync(ClaimsPrincipal principal);
    }
}
