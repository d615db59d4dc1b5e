using GalmeRo.Common.UserAuth;
using GalmeRo.Common.Attributes;
using System.Security.Claims;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

/// <summary>
/// Abstraction for reading MasterApp role data (roles and role claims) without direct exposure of persistence details.
/// </summary>
[MasterService]
public interface IRoleReadService
{
    /// <summary>
    /// Retrieves all roles configured in the system. Returns an empty collection if none exist.
    /// </summary>
    Task<List<MasterAppRole>> GetAllAsync();

    /// <summary>
    /// Retrieves all roles for the specified role Ids.
    /// </summary>
    Task<List<MasterAppRole>> GetByIdsAsync(IEnumerable<string> roleIds);

    /// <summary>
    /// Retrieves all claims for the specified role Id.
    /// </summary>
    Task<IList<Claim>> GetClaimsAsync(string roleId);

    /// <summary>
    /// Finds a role by its unique identifier.
    /// </summary>
    /// <param name="roleId">The role identifier.</param>
    /// <returns>The role if found; otherwise null.</returns>
    Task<MasterAppRole?> FindByIdAsync(string roleId);
    
    /// <summary>
    /// Finds a role by its role name.
    /// </summary>
    /// <param name="roleName">The role name to search for.</param>
    /// <returns>The role if found; otherwise null.</returns>
    Task<MasterAppRole?> FindByNameAsync(string roleName);
}
