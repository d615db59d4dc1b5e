/*
 * Reads single claim values from in-memory claim collections and reads or changes a user's stored
 * claim and external-login rows in the master database. Each database method passes its work as a
 * delegate to the factory's RunInTransactionAsync, and the write methods call CommitAsync after
 * staging their changes. The claim readers take the first claim of the requested type, and a null
 * collection counts as no claim. The default-admin lookups find the user named "admin" who holds
 * the role normalized as "ADMIN".
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.UserAuth;
using System.Security.Claims;

namespace GalmeRo.BusinessLogic.Services;

public class ClaimService : IClaimService
{
    private readonly IMasterDatabaseFactory _dbFactory;

    public ClaimService(IMasterDatabaseFactory dbFactory)
    {
        _dbFactory = dbFactory;
    }

    /// <summary>
    /// Missing claim gives false, but bool.Parse throws FormatException on any value other than
    /// "true" or "false" (any case).
    /// </summary>
    public bool GetPasswordChangeRequiredClaim(IEnumerable<Claim> claims)
    {
        var claim = claims?.FirstOrDefault(f => f.Type == "PasswordChangeRequired");

        return claim != null && bool.Parse(claim.Value);
    }

    /// <summary>
    /// DateTime.Parse keeps an offset if the value has one; a value without one gets an unspecified
    /// kind, which ToUniversalTime treats as local time. A malformed value throws.
    /// </summary>
    public DateTime? GetLastPasswordChangeDateClaim(IEnumerable<Claim> claims)
    {
        var claim = claims?.FirstOrDefault(f => f.Type == "LastPasswordChange");

        if (claim == null) return null;

        return DateTime.Parse(claim.Value).ToUniversalTime();
    }

    public string? GetSessionIdClaim(IEnumerable<Claim> claims)
    {
        var claim = claims?.FirstOrDefault(f => f.Type == "LastSessionId");

        if (claim == null) return null;

        return claim.Value;
    }

    /// <summary>
    /// Unlike the password flag, a bad value cannot throw: "True" or "true" gives true, while
    /// "yes", an empty value or a missing claim give false.
    /// </summary>
    public bool GetBoolClaim(IEnumerable<Claim> claims, string claimType)
    {
        var claim = claims?.FirstOrDefault(c => c.Type == claimType);

        return claim != null && bool.TryParse(claim.Value, out bool value) && value;
    }

    /// <summary>
    /// A new row is added even when the user already has an identical claim, and the result is
    /// always Success.
    /// </summary>
    public async Task<IdentityResult> AddClaimAsync(string userId, Claim claim)
    {
        return await _dbFactory.RunInTransactionAsync<IdentityResult>(async db =>
        {
            db.Set<IdentityUserClaim<string>>().Add(new IdentityUserClaim<string>
            {
                UserId = userId,
                ClaimType = claim.Type,
                ClaimValue = claim.Value
            });
            await db.CommitAsync();
            return IdentityResult.Success;
        });
    }

    /// <summary>
    /// Only the first row matching user, type and value is removed; when none matches, nothing is
    /// committed and Success is still returned.
    /// </summary>
    public async Task<IdentityResult> RemoveClaimAsync(string userId, Claim claim)
    {
        return await _dbFactory.RunInTransactionAsync<IdentityResult>(async db =>
        {
            var existing = await db.Set<IdentityUserClaim<string>>()
                .FirstOrDefaultAsync(c => c.UserId == userId && c.ClaimType == claim.Type && c.ClaimValue == claim.Value);

            if (existing == null) return IdentityResult.Success;

            db.Set<IdentityUserClaim<string>>().Remove(existing);
            await db.CommitAsync();
            return IdentityResult.Success;
        });
    }

    /// <summary>
    /// Only the first row of this type is considered. For example, existing "A" with null removes
    /// the row, "A" with "B" rewrites it, no row with "B" adds one, and no row with null changes
    /// nothing. CommitAsync runs in every case.
    /// </summary>
    public async Task UpdateClaimAsync(string userId, string claimType, string? newValue)
    {
        await _dbFactory.RunInTransactionAsync(async db =>
        {
            var existing = await db.Set<IdentityUserClaim<string>>()
                .FirstOrDefaultAsync(c => c.UserId == userId && c.ClaimType == claimType);

            if (existing != null && newValue == null)
            {
                db.Set<IdentityUserClaim<string>>().Remove(existing);
            }
            else if (existing != null && existing.ClaimValue != newValue)
            {
                existing.ClaimValue = newValue;
            }
            else if (existing == null && newValue != null)
            {
                db.Set<IdentityUserClaim<string>>().Add(new IdentityUserClaim<string>
                {
                    UserId = userId,
                    ClaimType = claimType,
                    ClaimValue = newValue
                });
            }

            await db.CommitAsync();
        });
    }

    public async Task<IList<Claim>> GetClaimsAsync(string userId)
    {
        return await _dbFactory.RunInTransactionAsync<IList<Claim>>(async db =>
        {
            // Rows are materialized first so that ToClaim runs in memory rather than in the query.
            return (await db.Set<IdentityUserClaim<string>>()
               .Where(c => c.UserId == userId)
               .ToListAsync())
               .Select(c => c.ToClaim())
               .ToList();
        });
    }

    public async Task<IList<UserLoginInfo>> GetLoginsAsync(string userId)
    {
        return await _dbFactory.RunInTransactionAsync<IList<UserLoginInfo>>(async db =>
        {
            return (await db.Set<IdentityUserLogin<string>>()
               .Where(l => l.UserId == userId)
               .ToListAsync())
               .Select(l => new UserLoginInfo(l.LoginProvider, l.ProviderKey, l.ProviderDisplayName))
               .ToList();
        });
    }

    public async Task<Dictionary<Guid, string>> GetActiveDirectoryLoginsAsync()
    {
        return await _dbFactory.RunInTransactionAsync<Dictionary<Guid, string>>(async db =>
        {
            // The claim value must equal "True" in this query, whereas the default-admin check
            // below lowercases before comparing.
            var adUserIds = await db.Set<IdentityUserClaim<string>>()
                .Where(c => c.ClaimType == "ActiveDirectoryAuthentication" && c.ClaimValue == "True")
                .Select(c => c.UserId)
                .ToListAsync();

            // User ids that are not GUIDs are skipped, a null display name becomes "", and
            // ToDictionary throws if one user has two such logins.
            return (await db.Set<IdentityUserLogin<string>>()
                .Where(l => adUserIds.Contains(l.UserId) && l.LoginProvider == "Active Directory")
                .ToListAsync())
                .Where(l => Guid.TryParse(l.UserId, out _))
                .ToDictionary(l => Guid.Parse(l.UserId), l => l.ProviderDisplayName ?? "");
        });
    }

    public async Task<bool> GetDefaultAdminHasActiveDirectoryAccountAsync()
    {
        return await _dbFactory.RunInTransactionAsync<bool>(async db =>
        {
            var adminRole = await db.Set<MasterAppRole>()
                .FirstOrDefaultAsync(r => r.NormalizedName == "Admin".ToUpperInvariant());

            // A missing admin role or default admin yields true, so the check reports no problem
            // when there is nothing to inspect.
            if (adminRole == null) return true;

            var adminUserIds = await db.Set<IdentityUserRole<string>>()
                .Where(ur => ur.RoleId == adminRole.Id)
                .Select(ur => ur.UserId)
                .ToListAsync();

            var defaultAdmin = await db.Set<MasterAppUser>()
                .FirstOrDefaultAsync(u => adminUserIds.Contains(u.Id) && u.UserName == "admin");

            if (defaultAdmin == null) return true;

            var claims = await db.Set<IdentityUserClaim<string>>()
                .Where(c => c.UserId == defaultAdmin.Id && c.ClaimType == "ActiveDirectoryAuthentication")
                .ToListAsync();

            // Any of several claims of this type counts, compared case-insensitively after
            // lowercasing.
            return claims.Any(c => c.ClaimValue?.ToLower() == "true");
        });
    }

    public async Task<string?> GetDefaultAdminIdAsync()
    {
        return await _dbFactory.RunInTransactionAsync<string?>(async db =>
        {
            var adminRole = await db.Set<MasterAppRole>()
                .FirstOrDefaultAsync(r => r.NormalizedName == "Admin".ToUpperInvariant());

            if (adminRole == null) return null;

            var adminUserIds = await db.Set<IdentityUserRole<string>>()
                .Where(ur => ur.RoleId == adminRole.Id)
                .Select(ur => ur.UserId)
                .ToListAsync();

            var defaultAdmin = await db.Set<MasterAppUser>()
                .FirstOrDefaultAsync(u => adminUserIds.Contains(u.Id) && u.UserName == "admin");

            return defaultAdmin?.Id;
        });
    }

    /// <summary>
    /// Matches on provider and key only, regardless of which user owns the login.
    /// </summary>
    public async Task<bool> IsADLoginInManagerAsync(string activeDirectoryKey)
    {
        return await _dbFactory.RunInTransactionAsync<bool>(async db =>
        {
            return await db.Set<IdentityUserLogin<string>>()
                .AnyAsync(l => l.LoginProvider == "Active Directory" && l.ProviderKey == activeDirectoryKey);
        });
    }
}
