using GalmeRo.BusinessLogic.Abstractions.Models.CompetitiveLicenses;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using EVVIVIO.Utilities.QLicenseCore;

namespace GalmeRo.BusinessLogic.Abstractions.Services.License
{
    /// <summary>
    /// Robot licences that are locked while in use and unlocked afterwards.
    /// </summary>
    public interface ICompetitiveLicenseManager
    {
        /// <summary>
        /// Returns only the licences that count as valid.
        /// </summary>
        public Task<IEnumerable<RobotLicense>> GetValidRobotLicensesAsync();

        /// <summary>
        /// Validates a raw licence string.
        /// </summary>
        public LicenseInfo ValidateRobotLicense(string license);

        /// <summary>
        /// Validates a stored licence entity.
        /// </summary>
        public LicenseInfo ValidateRobotLicense(RobotLicense robotLicense);

        /// <summary>
        /// Try to lock a license in database with given key, id and group, the license must be vacant, otherwise throws an exception
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        /// <exception cref="LicenseLockException"></exception>
        public Task<CompetitiveLicense> LockVacantLicenseAsync(CompetitiveLicenseRequest request);

        /// <summary>
        /// Try to lock a license in database with given key, id and group, the license must be vacant, otherwise throws an exception
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        /// <exception cref="LicenseLockException"></exception>
        public Task<LicenseUtilization> LockVacantLicenseAsync(IMasterDataBase db, CompetitiveLicenseRequest request);

        /// <summary>
        /// Checks existence only and locks nothing, so a true result does not reserve a licence.
        /// </summary>
        public Task<bool> AnyLicenseExistsAsync(CompetitiveLicenseRequest request);

        /// <summary>
        /// Checks if there is any license used for given Work Item or Agent
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        /// <exception cref="LicenseUnlockException"></exception>
        public Task<bool> AnyLicensesLocked(UnlockLicensesRequest request);

        /// <summary>
        /// Try to unlock a license in database with given workItemId, the license must be in use, otherwise throws an exception
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        /// <exception cref="LicenseUnlockException"></exception>
        public Task UnlockLicenseAsync(UnlockLicenseRequest request);

        /// <summary>
        /// Synchronous and takes the caller's context, so the unlock is saved only when the caller
        /// saves that context.
        /// </summary>
        public void UnlockLicense(IMasterDataBase db, LicenseUtilization licenseUtilization);

        /// <summary>
        /// Try to unlock a licenses in database, the licenses must be in use, otherwise throws an exception
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        /// <exception cref="LicenseUnlockException"></exception>
        public Task UnlockAllLicensesAsync(UnlockLicensesRequest request);
    }
}
