/*
 * Manages competitive robot licenses in the master database: it lists the ones valid now, checks a
 * license file's stored hash and signature, and locks licenses for users or releases them. A lock
 * is a LicenseUtilization row with a null UtilizeEndTime, together with the license's IsFree flag
 * set to false. An unlock sets the end time and sets IsFree back to true, and the two changes must
 * always go together. The public methods open and commit their own transactions. The overloads
 * that take an IMasterDataBase only stage changes, and the caller must commit them.
 */
using Master.Common;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Models.CompetitiveLicenses;
using GalmeRo.BusinessLogic.Abstractions.Services.License;
using GalmeRo.Common.Exceptions;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Infrastructure.License;
using EVVIVIO.Utilities.QLicenseCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace GalmeRo.BusinessLogic.Services.License;

/// <inheritdoc cref="ICompetitiveLicenseManager"/>
public partial class CompetitiveLicenseManager : ICompetitiveLicenseManager
{
    private readonly byte[] _publicKey;
    private readonly IMasterDatabaseFactory _masterDatabaseFactory;
    private readonly IUsersService _usersService;
    private readonly IDateTimeProvider _dateTimeProvider;

    public CompetitiveLicenseManager(IMasterDatabaseFactory masterDatabaseFactory, IUsersService usersService, IDateTimeProvider dateTimeProvider)
    {
        _masterDatabaseFactory = masterDatabaseFactory;
        _publicKey = LicenseCertificates.CompetitiveRobot;
        _usersService = usersService;
        _dateTimeProvider = dateTimeProvider;
    }

    public async Task<IEnumerable<RobotLicense>> GetValidRobotLicensesAsync()
    {
        // A license is valid when now falls inside the inclusive start and end window and its
        // status value is 1. The results are sorted by Id.
        return await _masterDatabaseFactory.QueryAsync<RobotLicense>(async query => (await query
            .Where(w => w.ExpirationDateStart <= _dateTimeProvider.Now && w.ExpirationDateEnd >= _dateTimeProvider.Now && (int)w.LicenseStatus == 1)
            .OrderBy(o => o.Id)
            .ToListAsync()));
    }

    public virtual LicenseInfo ValidateRobotLicense(string license)
    {
        // Reads the single master config row, whose LicenseUid is passed to the parser along with
        // the public key. SingleOrDefaultAsync returns null when there is no row and throws when
        // there is more than one.
        var licenseInfo = _masterDatabaseFactory.QuerySingleAsync<MasterLicenseConfig>(query => query.SingleOrDefaultAsync(p => true)).GetAwaiter().GetResult();

        // An empty license string or a missing config row returns default rather than a
        // LicenseInfo with an error status.
        if (!string.IsNullOrEmpty(license) && licenseInfo != null)
        {
            return LicenseHandler.ParseLicenseFromBASE64String(typeof(CompetetiveRobotLicense), license, _publicKey, licenseInfo.LicenseUid);
        }

        return default;
    }

    public virtual LicenseInfo ValidateRobotLicense(RobotLicense robotLicense)
    {
        // The stored hash is checked before parsing, so a file changed in the database is reported
        // as FileError and never reaches the signature check.
        if (!CheckRobotLicenseHash(robotLicense))
        {
            return new LicenseInfo
            {
                Status = LicenseStatus.FileError,
                ValidationMsg = "Invalid license file hash"
            };
        }
        return ValidateRobotLicense(robotLicense.LicenseFile);
    }

    public async Task<CompetitiveLicense> LockVacantLicenseAsync(CompetitiveLicenseRequest request)
    {
        var result = await _masterDatabaseFactory.RunInTransactionSkipPermissionAsync(async db =>
        {
            // The inner overload only stages its changes. Throwing when no license is vacant
            // leaves the transaction uncommitted, so the caller gets LicenseNotFoundException.
            var license = await LockVacantLicenseAsync(db, request);
            if (license == null)
            {
                throw new LicenseNotFoundException();
            }
            await db.CommitAsync();

            return license;
        });
        return result == null ? null : new CompetitiveLicense(result.RobotLicense.LicenseUid, result.RobotLicense.LicenseFile);
    }

    public async Task<LicenseUtilization> LockVacantLicenseAsync(IMasterDataBase db, CompetitiveLicenseRequest request)
    {
        // licenseTypes is an ordered preference list, and GetLicenseAsync picks the license whose
        // type comes earliest in it.
        var licenseTypes = GetLicenseTypes(request.Requester);

        var license = await GetLicenseAsync(db, licenseTypes, request.LicenseIds);

        if (license == null)
        {
            return null;
        }

        // The unlock methods and AnyLicensesLocked look for exactly this open state. SpecifyKind
        // only marks the provider's time as UTC and does not convert it.
        var licenseUtilization = new LicenseUtilization()
        {
            RobotLicense = license,
            UserId = await _usersService.GetUserIdByName(request.UserName),
            LicenseRequester = request.Requester,
            UtilizeStartTime = DateTime.SpecifyKind(_dateTimeProvider.Now, DateTimeKind.Utc),
            UtilizeEndTime = null
        };

        license.IsFree = false;
        db.Insert(licenseUtilization);
        db.Update(license);
        return licenseUtilization;

    }

    public async Task<bool> AnyLicenseExistsAsync(CompetitiveLicenseRequest request)
    {
        var licenseTypes = GetLicenseTypes(request.Requester);
        // Unlike locking, this ignores IsFree, so it returns true even when every matching license
        // is locked.
        return await AnyLicenseAsync(licenseTypes, request.LicenseIds);
    }

    public async Task<bool> AnyLicensesLocked(UnlockLicensesRequest request)
    {
        var userId = await _usersService.GetUserIdByName(request.UserName);
        return await _masterDatabaseFactory.HasAnyAsync<LicenseUtilization>(x => x.UserId == userId && x.UtilizeEndTime == null);
    }

    public async Task UnlockLicenseAsync(UnlockLicenseRequest request)
    {
        await _masterDatabaseFactory.RunInTransactionSkipPermissionAsync(async db =>
        {
            var userId = await _usersService.GetUserIdByName(request.UserName);
            // Matches only this user's own open use of the license UID. If nothing matches,
            // nothing is committed and the call does nothing.
            var licenseUtilization = await db
                .FindAsync<LicenseUtilization>(x =>
                    x.RobotLicense.LicenseUid == request.LicenseUid
                    && x.UserId == userId
                    && x.UtilizeEndTime == null,
                    include: x => x.Include(i => i.RobotLicense));

            if (licenseUtilization != null)
            {
                UnlockLicense(db, licenseUtilization);

                await db.CommitAsync();
            }
        });
    }

    public void UnlockLicense(IMasterDataBase db, LicenseUtilization licenseUtilization)
    {
        // Returning early for a closed utilization makes a repeated call harmless. It does not
        // move the end time again or free a license that has since been locked again.
        if (licenseUtilization.UtilizeEndTime.HasValue)
        {
            return;
        }

        licenseUtilization.UtilizeEndTime = DateTime.SpecifyKind(_dateTimeProvider.Now, DateTimeKind.Utc);
        licenseUtilization.RobotLicense.IsFree = true;
        db.Update(licenseUtilization);
        db.Update(licenseUtilization.RobotLicense);
    }

    public async Task UnlockAllLicensesAsync(UnlockLicensesRequest request)
    {
        // The time is taken once, before the loop, so every utilization closed here gets the same
        // end time.
        var date = DateTime.SpecifyKind(_dateTimeProvider.Now, DateTimeKind.Utc);
        await _masterDatabaseFactory.RunInTransactionAsync(async db =>
        {
            var userId = await _usersService.GetUserIdByName(request.UserName);

            var licenseUtilization = db
                .FindAll<LicenseUtilization>(x => x.UserId == userId && x.UtilizeEndTime == null,
                    include: x => x.Include(i => i.RobotLicense));

            foreach (var item in licenseUtilization)
            {
                item.UtilizeEndTime = date;
                item.RobotLicense.IsFree = true;
                db.Update(item);
                db.Update(item.RobotLicense);
            }

            await db.CommitAsync();
        });
    }

    private async Task<RobotLicense> GetLicenseAsync(IMasterDataBase db, EVVIVIO.Utilities.QLicenseCore.LicenseTypes[] licenseTypes, IEnumerable<long> licenseIds = null)
    {
        var now = _dateTimeProvider.Now;

        // Uses the same validity filter as AnyLicenseAsync, with IsFree added. A null licenseIds
        // accepts any Id.
        var query = db.Query<RobotLicense>(q => q.Where(z =>
            z.ExpirationDateStart <= now
            && z.ExpirationDateEnd >= now
            && (int)z.LicenseStatus == 1
            && z.IsFree
            && licenseTypes.Contains(z.LicenseType)
            && (licenseIds == null || licenseIds.Contains(z.Id))));

        var licenses = await query.ToListAsync();

        if (licenses.Count == 0)
        {
            return null;
        }

        // Example: with licenseTypes [A, B] and vacant licenses of types B and A, the indices are
        // 1 and 0, so the A license is chosen. For equal types, MinBy keeps the first license in
        // list order, and the query has no OrderBy.
        return licenses.MinBy(o => Array.IndexOf(licenseTypes, o.LicenseType));
    }

    private async Task<bool> AnyLicenseAsync(EVVIVIO.Utilities.QLicenseCore.LicenseTypes[] licenseTypes, IEnumerable<long> licenseIds = null)
    {
        var now = _dateTimeProvider.Now;
        return await _masterDatabaseFactory.HasAnyAsync<RobotLicense>(
            z => z.ExpirationDateStart <= now
            && z.ExpirationDateEnd >= now
            && (int)z.LicenseStatus == 1
            && licenseTypes.Contains(z.LicenseType)
            && (licenseIds == null || licenseIds.Contains(z.Id)));
    }

    private bool CheckRobotLicenseHash(RobotLicense robotLicense)
    {
        // Decodes the Base64 file, hashes the raw bytes with MD5, and Base64-encodes the digest so
        // it can be compared with LicenseHash as a string. A LicenseFile that is not valid Base64
        // makes FromBase64String throw FormatException.
        var computedHash = Convert.ToBase64String(new MD5CryptoServiceProvider().ComputeHash(Convert.FromBase64String(robotLicense.LicenseFile)));
        // The comparison is ordinal and case-sensitive, and a null stored hash never matches.
        return string.Equals(computedHash, robotLicense.LicenseHash);
    }
}
