/*
 * Stores, names, changes and removes robot license records through the master database factory,
 * mapping incoming models to RobotLicense entities with AutoMapper. Names follow the pattern
 * series, underscore, zero-padded suffix, and GetUniqueLicenseNameAsync uses that same pattern to
 * find a free suffix. Each write is committed explicitly inside RunInTransactionAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Models.RobotLicenses;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Exceptions;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Services;

/// <summary>
/// Service for managing robot licenses.
/// </summary>
public class RobotLicenseService
    : IRobotLicenseService
{
    private readonly IMasterDatabaseFactory _db;
    private readonly IMapper _mapper;

    public static string LicenseName(string series, int suffix)
    {
        // The D3 format pads to at least three digits: series "R" with suffix 7 gives "R_007",
        // while 1234 gives "R_1234" with nothing cut off.
        return string.Join("_", series, suffix.ToString("D3"));
    }

    public RobotLicenseService(IMasterDatabaseFactory db, IMapper mapper)
    {
        _db = db;
        _mapper = mapper;
    }

    public async Task<RobotLicense> GetByIdAsync(int id)
    {
        return await _db.GetByIdAsync<RobotLicense>(id);
    }

    public async Task<bool> CheckLicenseUidExistsAsync(string licenseUid)
    {
        return await _db.HasAnyAsync<RobotLicense>(p => p.LicenseUid == licenseUid);
    }

    public async Task<int> GetUniqueLicenseNameAsync(string series, int startSuffix)
    {
        var existingNames = await _db.QueryAsync<RobotLicense, List<string>>(async s =>
        {
            return await s.Where(m => m.Name.StartsWith(series))
                .Select(m => m.Name)
                .ToListAsync();
        });

        // Find first non-existing suffix: {series}_{###}
        var newSuffix = startSuffix;
        // Counts up from startSuffix until the formatted name is absent. With existing R_001 and
        // R_002 and a start of 1, the result is 3. The prefix query can also return names from
        // other series that share the prefix, which does no harm because the loop compares whole
        // names. The method returns the suffix, not the name.
        while (true)
        {
            var name = LicenseName(series, newSuffix);
            if (existingNames.Any(m => m == name)) { ++newSuffix; continue; }
            break;
        }

        return newSuffix;
    }

    public async Task AddAsync(List<RobotLicenseModel> licenses)
    {
        // All inserts share one transaction and one commit, so the batch is stored together.
        await _db.RunInTransactionAsync(async (db) =>
        {
            foreach (var license in licenses)
            {
                db.Insert(_mapper.Map<RobotLicense>(license));
            }
            await db.CommitAsync();
        });
    }

    public async Task UpdateAsync(RobotLicenseModel model)
    {
        await _db.RunInTransactionAsync(async (db) =>
        {
            var entity = await db.GetByIdAsync<RobotLicense>(model.Id);
            // Only Name and AccessGroupId are copied from the model; its other fields are ignored.
            entity.Name = model.Name;
            entity.AccessGroupId = model.AccessGroupId;
            await db.CommitAsync();
        });
    }

    public async Task DeleteAsync(int id)
    {
        await _db.RunInTransactionAsync(async (db) =>
        {
            var entity = await db.GetByIdAsync<RobotLicense>(id);
            db.Remove(entity);
            await db.CommitAsync();
        });
    }

    public async Task<Dictionary<int, (bool, string, string, bool)>> BulkDeleteAsync(IEnumerable<int> ids)
    {
        var deletionResult = new Dictionary<int, (bool, string, string, bool)>();

        foreach (var id in ids)
        {
            try
            {
                var license = await _db.GetByIdAsync<RobotLicense>(id);
                // Ids with no record get no entry. Each found license is deleted in its own
                // transaction and recorded as (true, display name, license uid, false). A
                // NotAuthorizedException records (true, empty, empty, true), and any other
                // exception ends the loop.
                if (license is not null) { await DeleteAsync(id); deletionResult[id] = (true, license.DisplayName, license.LicenseUid, false); }
            }
            catch (NotAuthorizedException)
            {
                deletionResult[id] = (true, "", "", true);
            }
        }

        return deletionResult;
    }
}
