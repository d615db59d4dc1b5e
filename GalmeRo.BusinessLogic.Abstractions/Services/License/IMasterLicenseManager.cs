using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.ViewModels;
using EVVIVIO.Utilities.QLicenseCore;

namespace GalmeRo.BusinessLogic.Abstractions.Services.License
{
    /// <summary>
    /// Validates Master licences and sets up their configuration.
    /// </summary>
    public interface IMasterLicenseManager
    {
        /// <summary>
        /// Returns validation result of given Master license
        /// </summary>
        /// <param name="license">license string</param>
        /// <param name="masterLicenseConfig">optional parameter - if null then will be retrieved from db</param>
        /// <returns></returns>
        Task<LicenseInfo> ValidateMasterLicenseAsync(string license, MasterLicenseConfig masterLicenseConfig = null);

        /// <summary>
        /// Returns validation result of valid Master license
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        Task<LicenseInfo> ValidateCurrentMasterLicenseAsync(IMasterDataBase db);

        /// <summary>
        /// Returns validation result of given Master license as LicenseViewModel
        /// </summary>
        /// <param name="license">license string</param>
        /// <returns></returns>
        Task<LicenseViewModel> GetMasterLicenseValidationResultAsync(string license);

        /// <summary>
        /// Creates new Master license configuration if is license missing
        /// </summary>
        Task CreateMasterLicenseConfigAsync();
    }
}
