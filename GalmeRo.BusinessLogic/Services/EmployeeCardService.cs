/*
 * Stores and edits one employee card per identity user id through the master database factory.
 * Reads go through QuerySingleAsync, while every write runs inside RunInTransactionAsync and calls
 * CommitAsync itself. A card must first be created empty, because both lookup and update use
 * FirstAsync and throw when no row matches.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Models.EmployeeCards;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Services;

public class EmployeeCardService : IEmployeeCardService
{
    private readonly IMasterDatabaseFactory _dbFactory;

    public EmployeeCardService(IMasterDatabaseFactory dbFactory)
    {
        _dbFactory = dbFactory;
    }

    public async Task<EmployeeCard> FindEmployeeCardByAssociatedUserIdAsync(string id)
    {
        // FirstAsync throws when no card carries this user id, unlike deletion, which tolerates a
        // missing card.
        return await _dbFactory.QuerySingleAsync<EmployeeCard>(async ec => await ec.FirstAsync(x => x.IdentityUserId == id));
    }

    public async Task UpdateEmployeeCardAsync(string id, EmployeeCardModelEdit employeeCard)
    {
        await _dbFactory.RunInTransactionAsync(async dbProvider =>
        {
            // Throws if the user has no card yet, so CreateEmptyEmployeeCardAsync must have run
            // for this id.
            var entity = await dbProvider.Set<EmployeeCard>().FirstAsync(ec => ec.IdentityUserId == id);

            // All four fields are overwritten unconditionally, so a null in the edit model
            // replaces the stored value.
            entity.EmployeeId = employeeCard.EmployeeId;
            entity.DepartmentId = employeeCard.DepartmentId;
            entity.EmployeeFullName = employeeCard.EmployeeFullName;
            entity.DepartmentName = employeeCard.DepartmentName;

            await dbProvider.CommitAsync();
        });
    }

    public async Task CreateEmptyEmployeeCardAsync(string userId)
    {
        await _dbFactory.RunInTransactionAsync(async dbProvider =>
        {
            // Only the user id is set; the remaining fields stay at their defaults until
            // UpdateEmployeeCardAsync fills them.
            dbProvider.Insert(new EmployeeCard { IdentityUserId = userId });
            await dbProvider.CommitAsync();
        });
    }

    public async Task DeleteEmployeeCardAsync(string userId)
    {
        await _dbFactory.RunInTransactionAsync(async queryProvider =>
        {
            // FirstOrDefaultAsync makes deleting an absent card a no-op, and the commit is then
            // skipped entirely.
            var employeeCard = await queryProvider.Set<EmployeeCard>().FirstOrDefaultAsync(ec => ec.IdentityUserId == userId);
            if (employeeCard is not null)
            {
                queryProvider.Remove(employeeCard);
                await queryProvider.CommitAsync();
            }
        });
    }
}
