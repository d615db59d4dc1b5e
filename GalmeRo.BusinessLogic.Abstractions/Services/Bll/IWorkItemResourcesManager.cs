using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Services.Bll
{
    /// <summary>
    /// Locks and releases the resources a work item holds while it runs on an agent.
    /// </summary>
    public interface IWorkItemResourcesManager
    {
        /// <summary>
        /// Locks the work item, wach wild fills agentId limitation will be set to no agent
        /// </summary>
        /// <param name="workItem"></param>
        /// <param name="agent"></param>
        /// <returns></returns>
        Task<WorkItemStartStatus> LockAsync(IMasterDataBase db, WorkItem workItem, Common.Models.Entities.Agent agent);
        /// <summary>
        /// Runs on the caller's context.
        /// </summary>
        Task ReleaseAsync(IMasterDataBase db, WorkItem workItem);
        /// <summary>
        /// The "IfLocked" variant is for callers that do not know whether a lock is held.
        /// </summary>
        Task ReleaseIfLockedAsync(IMasterDataBase db, WorkItem workItem);
        /// <summary>
        /// Has no database parameter, so it runs outside the caller's context.
        /// </summary>
        Task ReleaseAsync(WorkItem workItem);
	    /// <summary>
	    /// Null when the agent holds no robot licence.
	    /// </summary>
	    Task<RobotLicense?> GetLockedLicenseAsync(GalmeRo.Common.Models.Entities.Agent agent);
    }
}
