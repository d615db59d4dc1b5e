using GalmeRo.BusinessLogic.Abstractions.Models.CompetitiveLicenses;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Abstractions.Services.License
{
	/// <summary>
	/// Licences that work items hold while they run.
	/// </summary>
	public interface IWorkItemLicenseManager
	{
		/// <summary>
		/// Method call throws LicenseLockException when no license is available or too many agents tries to obtain
		/// the license
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		/// <exception cref="LicenseLockException"></exception>
		Task<LicenseUtilization> GetVacantLicenseAsync(IMasterDataBase db, WorkItemCompetitiveLicenseRequest request);
        /// <summary>
        /// Runs on the caller's context and is keyed by work item id.
        /// </summary>
        Task UnlockLicenseAsync(IMasterDataBase db, long workItemId);
        /// <summary>
        /// Null when the agent holds no licence.
        /// </summary>
        Task<RobotLicense?> GetLockedLicenseAsync(GalmeRo.Common.Models.Entities.Agent agent);
        /// <summary>
        /// Returns work items whose licence is no longer valid.
        /// </summary>
        Task<List<WorkItem>> GetWorkItemsWithInvalidLicensesAsync();

        /// <summary>
        /// Existence check for one work queue; locks nothing.
        /// </summary>
        Task<bool> AnyLicensesExistAsync(long workQueueId);
	}
}
