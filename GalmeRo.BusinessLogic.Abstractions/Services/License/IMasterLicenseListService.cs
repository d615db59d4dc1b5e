using GalmeRo.Common.Models.Entities;
using System.Threading.Tasks;
using GalmeRo.BusinessLogic.Abstractions.Models.MasterLicenses;

namespace GalmeRo.BusinessLogic.Abstractions.Services.License
{
    /// <summary>
    /// Service manages operations with Master licenses
    /// </summary>
    public interface IMasterLicenseListService
    {
        /// <summary>
        /// Returns the license
        /// </summary>
        /// <returns></returns>
        Task<MasterLicense> GetLicenseAsync();

        /// <summary>
        /// Creates master license
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        Task CreateAsync(MasterLicenseModel model);

        /// <summary>
        /// Deletes master licenses
        /// </summary>
        /// <returns></returns>
        Task DeleteAsync();
    }
}
