/*
 * Reads identity users, roles, claims and external logins from the master database without
 * changing them. Each method opens its own unit of work through RunInTransactionAsync and runs one
 * or two queries inside it, so separate calls do not share a transaction. Name, email and role
 * lookups upper-case the input with ToUpperInvariant and compare it against the stored normalized
 * columns. They therefore ignore case only when the stored values were normalized the same way.
 */
using System.Security.Claims;

using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.UserAuth;

using Microsoft.AspNetCore.Identity;

using Microsoft.EntityFrameworkCore;

namespace GalmeRo.BusinessLogic.Services;

/// <summary>
/// Service responsible for all user read operations within the Orchestrator.
/// </summary>
public class UserReadService : IUserReadService
{
    private readonly IMasterDatabaseFactory _dbFactory;

    public UserReadService(IMasterDatabaseFactory dbFactory)
    {
        _dbFactory = dbFactory;
    }

    /// <inheritdoc />
    public async Task<MasterAppUser?> FindByIdAsync(string userId)
    {
        return await _dbFactory.RunInTransactionAsync<MasterAppUser?>(async db =>
        {
            // Returns null when no user has this id.
            return await db.Set<MasterAppUser>().FirstOrDefaultAsync(u => u.Id == userId);
        }, null);
    }

    /// <inheritdoc />
    public async Task<MasterAppUser?> FindByNameAsync(string userName)
    {
        // Normalized before the delegate runs, so "admin" and "Admin" both become "ADMIN"; a null
        // name throws here before any database work.
        var normalized = userName.ToUpperInvariant();
        return await _dbFactory.RunInTransactionAsync<MasterAppUser?>(async db =>
        {
            return await db.Set<MasterAppUser>()
                .FirstOrDefaultAsync(u => u.NormalizedUserName == normalized);
        }, null);
    }

    /// <inheritdoc />
    public async Task<MasterAppUser?> FindByEmailAsync(string email)
    {
        var normalized = email.ToUpperInvariant();
        return await _dbFactory.RunInTransactionAsync<MasterAppUser?>(async db =>
        {
            return await db.Set<MasterAppUser>()
                .FirstOrDefaultAsync(u => u.NormalizedEmail == normalized);
        }, null);
    }

    /// <inheritdoc />
    public async Task<MasterAppUser?> FindByLoginAsync(string loginProvider, string providerKey)
    {
        return await _dbFactory.RunInTransactionAsync<MasterAppUser?>(async db =>
        {
            // The login row is resolved first to get its UserId; an unknown provider and key pair
            // returns null without a second query.
            var login = await db.Set<IdentityUserLogin<string>>()
                .FirstOrDefaultAsync(l => l.LoginProvider == loginProvider && l.ProviderKey == providerKey);

            if (login == null)
                return null;

            // A login whose user row no longer exists also yields null.
            return await db.Set<MasterAppUser>()
                .FirstOrDefaultAsync(u => u.Id == login.UserId);
        }, null);
    }

    /// <inheritdoc />
    public async Task<List<string>> GetRolesAsync(string userId)
    {
        return await _dbFactory.RunInTransactionAsync<List<string>>(async db =>
        {
            // Joins the user's role links to role rows and keeps only the names; a user with no
            // roles, or an unknown id, gives an empty list.
            return await db.Set<IdentityUserRole<string>>()
                .Where(ur => ur.UserId == userId)
                .Join(db.Set<MasterAppRole>(), ur => ur.RoleId, r => r.Id, (ur, r) => r.Name!)
                .ToListAsync();
        }, null);
    }

    /// <inheritdoc />
    public async Task<IList<MasterAppUser>> GetUsersForClaimAsync(Claim claim)
    {
        return await _dbFactory.RunInTransactionAsync<IList<MasterAppUser>>(async db =>
        {
            // Claim type and value must both match exactly. The matching user ids are loaded first
            // and then used as a Contains filter on users, so a user holding several matching
            // claim rows is still returned once.
            var userIds = await db.Set<IdentityUserClaim<string>>()
                .Where(c => c.ClaimType == claim.Type && c.ClaimValue == claim.Value)
                .Select(c => c.UserId)
                .ToListAsync();

            return await db.Set<MasterAppUser>()
                .Where(u => userIds.Contains(u.Id))
                .ToListAsync();
        }, null);
    }

    /// <inheritdoc />
    public async Task<IList<MasterAppUser>> GetUsersInRoleAsync(string roleName)
    {
        return await _dbFactory.RunInTransactionAsync<IList<MasterAppUser>>(async db =>
        {
            var normalized = roleName.ToUpperInvariant();
            var role = await db.Set<MasterAppRole>()
                .FirstOrDefaultAsync(r => r.NormalizedName == normalized);

            // An unknown role name gives an empty list rather than null, and the link table is not
            // queried.
            if (role == null)
                return new List<MasterAppUser>();

            var userIds = await db.Set<IdentityUserRole<string>>()
                .Where(ur => ur.RoleId == role.Id)
                .Select(ur => ur.UserId)
                .ToListAsync();

            return await db.Set<MasterAppUser>()
                .Where(u => userIds.Contains(u.Id))
                .ToListAsync();
        }, null);
    }

    /// <inheritdoc />
    public async Task<List<MasterAppUser>> GetAllAsync()
    {
        return await _dbFactory.RunInTransactionAsync<List<MasterAppUser>>(async db =>
        {
            return await db.Set<MasterAppUser>().ToListAsync();
        }, null);
    }

    /// <inheritdoc />
    public async Task<int> GetAccessFailedCountAsync(string userId)
    {
        return await _dbFactory.RunInTransactionAsync<int>(async db =>
        {
            var user = await db.Set<MasterAppUser>().FirstOrDefaultAsync(u => u.Id == userId);
            // A missing user reads as 0, the same value as a user with no failed attempts.
            return user?.AccessFailedCount ?? 0;
        }, null);
    }

    /// <summary>
    /// Finds a user by claims principal.
    /// </summary>
    public async Task<MasterAppUser?> GetUserAsync(ClaimsPrincipal principal)
    {
        // The id comes from the NameIdentifier claim; without that claim the method returns null
        // and never touches the database.
        var userId = principal.FindFirstValue(ClaimTypes.NameIdentifier);
        if (userId == null)
            return null;

        return await _dbFactory.RunInTransactionAsync<MasterAppUser?>(async db =>
        {
            return await db.Set<MasterAppUser>()
                .FirstOrDefaultAsync(u => u.Id == userId);
        }, null);
    }
}
