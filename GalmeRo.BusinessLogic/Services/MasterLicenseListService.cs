/*
 * Keeps the master license file as MasterLicense rows through the master database factory: reading
 * returns the first row or null, creating inserts one row with the given file, and deleting
 * removes every row with a positive Id, each write committed inside its own transaction.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Models.MasterLicenses;
using GalmeRo.BusinessLogic.Abstractions.Services.License;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Services;

public class MasterLicenseListService : IMasterLicenseListService
{
    private readonly IMasterDatabaseFactory _databaseFactory;

    public MasterLicenseListService(IMasterDatabaseFactory databaseFactory)
    {
        _databaseFactory = databaseFactory;
    }

    public async Task<MasterLicense?> GetLicenseAsync()
    {
        return await _databaseFactory.QuerySingleAsync<MasterLicense>(
            async license => await license.FirstOrDefaultAsync());
    }

    /// <summary>
    /// Existing rows are not removed here, so after several creates GetLicenseAsync still returns
    /// whichever row comes first.
    /// </summary>
    public async Task CreateAsync(MasterLicenseModel model)
    {
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            db.Insert(new MasterLicense
            {
                LicFile = model.LicFile
            });
            await db.CommitAsync();
        });
    }

    public async Task DeleteAsync()
    {
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            var items = await db.FindAll<MasterLicense>(p => p.Id > 0).ToListAsync();
            db.RemoveRange(items);
            await db.CommitAsync();
        });
    }
}
