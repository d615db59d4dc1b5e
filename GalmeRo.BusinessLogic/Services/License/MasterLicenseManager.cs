/*
 * Validates the stored master license against a per-installation config record and turns the
 * result into a view model. A license arrives as a base64 string and is parsed by LicenseHandler
 * with a fixed public key and the config's LicenseUid, so a config row must exist before any
 * license can validate. CreateMasterLicenseConfigAsync creates that row once, inside a
 * transaction. The async validation reads the config through the database factory, while the
 * synchronous variant reads it from a caller-supplied database.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Services.License;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.ViewModels;
using GalmeRo.Infrastructure.License;
using EVVIVIO.Utilities.QLicenseCore;

namespace GalmeRo.BusinessLogic.Services.License
{
    public class MasterLicenseManager : IMasterLicenseManager
    {
        #region private fields

        private readonly byte[] _publicKey;
        private readonly IMasterDatabaseFactory _databaseFactory;
        #endregion

        public MasterLicenseManager(IMasterDatabaseFactory databaseFactory)
        {
            _databaseFactory = databaseFactory;

            _publicKey = LicenseCertificates.MasterPublicKey;
        }

        /// <inheritdoc />
        public async Task<LicenseInfo> ValidateMasterLicenseAsync(string license,
            MasterLicenseConfig masterLicenseConfig = null)
        {
            // The config is fetched only when the caller passed none, including when a caller's
            // own lookup came back null.
            masterLicenseConfig ??= await this.GetMasterLicenseConfigAsync();

            // A null or empty license, or a missing config row, yields null without calling the
            // parser.
            return !string.IsNullOrEmpty(license) && masterLicenseConfig != null
                ? LicenseHandler.ParseLicenseFromBASE64String(typeof(MasterLicense), license, _publicKey,
                    masterLicenseConfig.LicenseUid)
                : default;
        }

        /// <inheritdoc />
        public async Task<LicenseInfo> ValidateCurrentMasterLicenseAsync(IMasterDataBase db)
        {
            // Both predicates match any row, so the first row found of each type is used; a
            // missing license passes null and gives a null result.
            var license = await db.FindAsync<MasterLicense>(lic => true);
            var masterLicenseConfig = await db.FindAsync<MasterLicenseConfig>(p => true);

            return await this.ValidateMasterLicenseAsync(license?.LicFile, masterLicenseConfig);
        }

        /// <inheritdoc />
        public LicenseInfo ValidateMasterLicense(string license, IMasterDataBase db)
        {
            var masterLicenseConfig = db.FindAll<MasterLicenseConfig>(x => true).FirstOrDefault();

            return !string.IsNullOrEmpty(license) && masterLicenseConfig != null
                ? LicenseHandler.ParseLicenseFromBASE64String(typeof(MasterLicense), license, _publicKey,
                    masterLicenseConfig.LicenseUid)
                : default;
        }

        /// <summary>
        /// Valid shows the formatted stop date, Absent returns a message key with no date, and
        /// every other status reuses the parser's own validation message.
        /// </summary>
        private (string message, string stopDate) GetValidationMessage(LicenseInfo licenseInfo) => licenseInfo.Status switch
        {
            LicenseStatus.Valid =>
                ("License is valid until",
                    licenseInfo.Entity.StopDate.ToDateString(0)),
            LicenseStatus.Absent =>
                ("AbsentLicenseMessage",
                    string.Empty),
            _ =>
                (licenseInfo.ValidationMsg,
                    string.Empty)
        };

        /// <inheritdoc />
        public async Task<LicenseViewModel> GetMasterLicenseValidationResultAsync(string license)
        {
            // A null result becomes Absent so the steps below always have an object; its Entity
            // stays null, so dates and UID come out null and LicenseType falls back to Undefined.
            var licenseInfo = await this.ValidateMasterLicenseAsync(license)
                              ?? new LicenseInfo { Status = LicenseStatus.Absent };

            var message = this.GetValidationMessage(licenseInfo);
            // MasterUID is null when no config row exists.
            var masterLicenseConfig = await this.GetMasterLicenseConfigAsync();
            return new()
            {
                Message = message,
                LicenseExists = license != null,
                StartDate = licenseInfo.Entity?.StartDate,
                StopDate = licenseInfo.Entity?.StopDate,
                Status = licenseInfo.Status,
                LicenseType = licenseInfo.Entity?.LicenseType ??
                              EVVIVIO.Utilities.QLicenseCore.LicenseTypes.Undefined,
                LicenseUID = licenseInfo.Entity?.UID,
                MasterUID = masterLicenseConfig?.LicenseUid
            };
        }

        /// <inheritdoc />
        public async Task CreateMasterLicenseConfigAsync()
        {
            await this._databaseFactory.RunInTransactionAsync(async db =>
            {
                // Any existing row ends the call without inserting or committing, so repeated
                // calls create at most one config.
                if (await db.AnyAsync<MasterLicenseConfig>(p => p.Id > 0))
                    return;

                // A Guid's default string is 36 characters with hyphens, so the first 32 keep the
                // four hyphens and drop the last four hex digits.
                var newConfig = new MasterLicenseConfig() { LicenseUid = Guid.NewGuid().ToString().Substring(0, 32) };
                db.Insert(newConfig);

                await db.CommitAsync();
            });
        }

        private async Task<MasterLicenseConfig> GetMasterLicenseConfigAsync() =>
            await _databaseFactory.QuerySingleAsync<MasterLicenseConfig>(p => p.FirstOrDefaultAsync());
    }
}
