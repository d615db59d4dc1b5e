using GalmeRo.Common.Attributes;
using GalmeRo.Common.UserAuth;
using Microsoft.AspNetCore.Identity;
using System.Security.Claims;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

/// <summary>
/// Abstraction for modifying MasterApp role data (creation, update, deletion, claim management).
/// </summary>
[MasterService]
public interface IRoleWriteService
{
    /// <summary>
    /// Creates a new role.
    /// </summary>
    Task<IdentityResult> CreateAsync(MasterAppRole role);

    /// <summary>
    /// Updates an existing role.
    /// </summary>
    Task<IdentityResult> UpdateAsync(MasterAppRole role);

    /// <summary>
    /// Deletes an existing role.
    /// </summary>
    Task<IdentityResult> DeleteAsync(MasterAppRole role);

    /// <summary>
    /// Adds a claim to a role.
    /// </summary>
    Task<IdentityResult> AddClaimAsync(string roleId, Claim claim);

    /// <summary>
    /// Removes a claim from a role.
    /// </summary>
    Task<IdentityResult> RemoveClaimAsync(string roleId, Claim claim);
}
