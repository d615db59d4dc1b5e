/*
 * Creates, updates and deletes roles and adds or removes role claims. Each method runs inside its
 * own RunInTransactionAsync call, stages the change and calls db.CommitAsync before returning an
 * IdentityResult. The only result that is not Success comes from AddClaimAsync when the role id is
 * not found.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.UserAuth;
using System.Security.Claims;

namespace GalmeRo.BusinessLogic.Services;

public class RoleWriteService : IRoleWriteService
{
    private readonly IMasterDatabaseFactory _dbFactory;

    public RoleWriteService(IMasterDatabaseFactory dbFactory) => _dbFactory = dbFactory;

    public async Task<IdentityResult> CreateAsync(MasterAppRole role)
    {
        // Fills NormalizedName from Name only when the caller left it null, using the rule
        // FindByNameAsync searches with. If Name is also null, NormalizedName stays null.
        role.NormalizedName ??= role.Name?.ToUpperInvariant();
        // A fresh stamp is generated only when none was supplied, so a caller-provided
        // ConcurrencyStamp is kept.
        role.ConcurrencyStamp ??= Guid.NewGuid().ToString();
        return await _dbFactory.RunInTransactionAsync(async db =>
        {
            db.Set<MasterAppRole>().Add(role);
            await db.CommitAsync();
            return IdentityResult.Success;
        });
    }

    public async Task<IdentityResult> UpdateAsync(MasterAppRole role)
    {
        // Unlike CreateAsync, the normalized name is always recomputed from Name here, so a
        // renamed role is found under its new name by FindByNameAsync.
        role.NormalizedName = role.Name?.ToUpperInvariant();
        return await _dbFactory.RunInTransactionAsync(async db =>
        {
            db.Set<MasterAppRole>().Update(role);
            await db.CommitAsync();
            return IdentityResult.Success;
        });
    }

    public async Task<IdentityResult> DeleteAsync(MasterAppRole role)
    {
        return await _dbFactory.RunInTransactionAsync(async db =>
        {
            db.Set<MasterAppRole>().Remove(role);
            await db.CommitAsync();
            return IdentityResult.Success;
        });
    }

    public async Task<IdentityResult> AddClaimAsync(string roleId, Claim claim)
    {
        return await _dbFactory.RunInTransactionAsync(async db =>
        {
            var role = await db.Set<MasterAppRole>().FirstOrDefaultAsync(r => r.Id == roleId);
            // Returns the failure before anything is staged or committed, so no claim row is
            // written for an unknown role.
            if (role == null) return IdentityResult.Failed(new IdentityError { Description = "Role not found" });

            // Nothing checks for an existing row with the same type and value, so adding the same
            // claim twice stores two rows.
            db.Set<IdentityRoleClaim<string>>().Add(new IdentityRoleClaim<string>
            {
                RoleId = roleId,
                ClaimType = claim.Type,
                ClaimValue = claim.Value
            });
            await db.CommitAsync();
            return IdentityResult.Success;
        });
    }

    public async Task<IdentityResult> RemoveClaimAsync(string roleId, Claim claim)
    {
        return await _dbFactory.RunInTransactionAsync(async db =>
        {
            // A row matches only when role id, claim type and claim value are all equal. Only the
            // first matching row is removed.
            var roleClaim = await db.Set<IdentityRoleClaim<string>>()
                .FirstOrDefaultAsync(c =>
                    c.RoleId == roleId && c.ClaimType == claim.Type && c.ClaimValue == claim.Value);
            // A claim that is not present counts as already removed: the method returns Success
            // without committing.
            if (roleClaim == null) return IdentityResult.Success;
            db.Set<IdentityRoleClaim<string>>().Remove(roleClaim);
            await db.CommitAsync();
            return IdentityResult.Success;
        });
    }
}
