using System;
using System.Threading.Tasks;
using GalmeRo.BusinessLogic.Abstractions.Services.License;

namespace GalmeRo.BusinessLogic.Services.License
{
    /// <summary>
    /// Service for checking the number of days left until license expiration.
    /// </summary>
    public class MasterLicenseExpirationService : IMasterLicenseExpirationService
    {
        #region private fields

        private readonly IMasterLicenseManager _masterLicenseManager;
       
        private readonly IMasterLicenseListService _masterLicenseListService;
        #endregion

        #region Public properties

        /// <summary>
        /// Gets the number of days until license expires. Null if no stop date is known, 0 if the license has expired.
        /// </summary>
        public int? DaysTillLicenseExpiration { get; private set; } = null;

        /// <summary>
        /// Gets the value indicating if a license is missing.
        /// </summary>
        public bool IsLicenseMissing { get; private set; } = false;

        public string MasterUid { get; private set; } = null;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="MasterLicenseExpirationService"/> class.
        /// </summary>
        /// <param name="masterLicenseManager"> master license manager service. </param>
        /// <param name="masterLicenseListService">  License List Service. </param>
        public MasterLicenseExpirationService(IMasterLicenseManager masterLicenseManager,            
            IMasterLicenseListService masterLicenseListService)
        {
            _masterLicenseListService = masterLicenseListService;
            _masterLicenseManager = masterLicenseManager;
        }

        /// <summary>
        /// Checks the number of days until license expires
        /// </summary>
        /// <returns> Task. </returns>
        public async Task CheckDaysUntilExpiration()
        {
            // A null result means no stored licence. The null LicFile is still passed on below, so
            // the identifiers and status are reported either way.
            var license = await _masterLicenseListService.GetLicenseAsync();

            this.IsLicenseMissing = (license == null);

            var licenseInfo = await _masterLicenseManager.GetMasterLicenseValidationResultAsync(license?.LicFile);

            // Stays null when the validation result is null.
            this.MasterUid = licenseInfo?.MasterUID;

            // Rounds the remaining time up, so any part of a day counts as a whole day. For
            // example, 36 hours left is 1.5 days, which gives 2. A stop date at or before now
            // gives 0. A missing stop date gives null.
            this.DaysTillLicenseExpiration = licenseInfo?.StopDate is DateTime s
             ? s > DateTime.Now ? (int)Math.Ceiling((s - DateTime.Now).TotalDays) : 0
             : null;
        }
    }
}
