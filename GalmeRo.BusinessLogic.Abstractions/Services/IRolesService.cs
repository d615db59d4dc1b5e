/*
 * Declares two lookups, by role id, of what depends on a role: access group to user group
 * relations, and user GUIDs.
 */
using GalmeRo.Common.Attributes;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

/// <summary>
/// Service for managing roles.
/// </summary>
[MasterService]
public interface IRolesService
{
    Task<Dictionary<string, string>> GetDependentAccessGroupUserGroupRelationsAsync(string roleId);
    
    Task<List<Guid>> GetDependentUserIdsAsync(string roleId);
}
