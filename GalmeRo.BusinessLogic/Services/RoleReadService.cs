/*
 * Reads roles and role claims from the master database. Each method opens its own unit of work
 * through the factory's RunInTransactionAsync and returns a list, or a single role or null.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.UserAuth;
using System.Security.Claims;

namespace GalmeRo.BusinessLogic.Services;

public class RoleReadService : IRoleReadService
{
    private readonly IMasterDatabaseFactory _dbFactory;

    public RoleReadService(IMasterDatabaseFactory dbFactory) => _dbFactory = dbFactory;

    public async Task<List<MasterAppRole>> GetAllAsync() =>
        await _dbFactory.RunInTransactionAsync(async db =>
            await db.Set<MasterAppRole>().ToListAsync());

    public async Task<List<MasterAppRole>> GetByIdsAsync(IEnumerable<string> roleIds)
    {
        // The ids are copied into a list once, before the query runs, so the query filters against
        // a fixed collection. A caller's lazy sequence is not re-enumerated inside the lambda.
        var ids = roleIds.ToList();
        return await _dbFactory.RunInTransactionAsync(async db =>
            await db.Set<MasterAppRole>().Where(r => ids.Contains(r.Id)).ToListAsync());
    }

    public async Task<IList<Claim>> GetClaimsAsync(string roleId) =>
        await _dbFactory.RunInTransactionAsync(async db =>
            (await db.Set<IdentityRoleClaim<string>>()
                 .Where(c => c.RoleId == roleId)
                 .ToListAsync()).Select(c => c.ToClaim()).ToList());

    public async Task<MasterAppRole?> FindByIdAsync(string roleId) =>
        await _dbFactory.RunInTransactionAsync(async db =>
            await db.Set<MasterAppRole>().FirstOrDefaultAsync(r => r.Id == roleId));

    public async Task<MasterAppRole?> FindByNameAsync(string roleName)
    {
        // Uses the same upper-invariant rule that RoleWriteService applies to NormalizedName, so
        // "admin" and "Admin" both look up "ADMIN".
        var normalized = roleName.ToUpperInvariant();
        return await _dbFactory.RunInTransactionAsync(async db =>
            await db.Set<MasterAppRole>().FirstOrDefaultAsync(r => r.NormalizedName == normalized));
    }
}
