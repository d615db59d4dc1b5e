/*
 * Manages the robot licenses held by work items. It finds and locks a vacant license for a work
 * item, limited to the licenses linked to the item's work queue. It also releases a work item's
 * license and looks up licenses held by an agent's active work items or paid licenses that are no
 * longer valid. Locking and unlocking use a database passed in by the caller, so they run in the
 * caller's transaction. The lookups open their own transaction through the factory. The
 * competitive license manager does the actual locking, unlocking and existence checks.
 */
using GalmeRo.BusinessLogic.Abstractions.Models.CompetitiveLicenses;
using GalmeRo.BusinessLogic.Abstractions.Services.License;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using EVVIVIO.Utilities.QLicenseCore;
using Microsoft.EntityFrameworkCore;

namespace GalmeRo.BusinessLogic.Services.License
{
    public class WorkItemLicenseManager : IWorkItemLicenseManager
    {
        private readonly IMasterDatabaseFactory _databaseFactory;
        private readonly ICompetitiveLicenseManager _competitiveLicenseManager;

        public WorkItemLicenseManager(
            IMasterDatabaseFactory databaseFactory,
            ICompetitiveLicenseManager competitiveLicenseManager)
        {
            _databaseFactory = databaseFactory;
            _competitiveLicenseManager = competitiveLicenseManager;
        }

        public async Task<LicenseUtilization> GetVacantLicenseAsync(
            IMasterDataBase db,
            WorkItemCompetitiveLicenseRequest request)
        {
            // Only licenses linked to the work item's queue are collected as candidates.
            var robotLicensesIDs = await db.FindAll<WorkQueueRobotLicense>(p => p.WorkQueueId == request.WorkItem.WorkQueueId).Select(p => p.RobotLicenseId)
                .ToListAsync();
            // If the queue has no linked licenses, null is passed instead of an empty list.
            var licRequest = new CompetitiveLicenseRequest(request.UserName, request.Requester, robotLicensesIDs.Any() ? robotLicensesIDs : null);
            return await _competitiveLicenseManager.LockVacantLicenseAsync(db, licRequest);
        }

        public async Task UnlockLicenseAsync(IMasterDataBase db, long workItemId)
        {
            // Set<WorkItem> will restore the filter for logically deleted instance, because we inject the inner join manually we need also to set the filter do not get logically  deleted entity
            var lu = await db.Set<WorkItem>().Where(p => p.Id == workItemId && p.LicenseUtilizationId != null)
                 .Join(db.Set<LicenseUtilization>().Include(i => i.RobotLicense),
                     workItem => workItem.LicenseUtilizationId.Value,
                     lu => lu.Id,
                     (workItem, lu) => lu)
                .FirstOrDefaultAsync();

            // An unknown id, or a work item with no license, leaves nothing to release.
            if (lu != null)
            {
                _competitiveLicenseManager.UnlockLicense(db, lu);
            }
        }

        public async Task<RobotLicense> GetLockedLicenseAsync(Agent agent)
        {
            return await _databaseFactory.RunInTransactionAsync(async (db) =>
            {
               
                // Only New or InProgress work items of this agent count as holding a license. The
                // first match is returned, or null if there is none, and it is not tracked.
                return await db.Set<WorkItem>()
                .Where(p => p.LicenseUtilizationId != null && p.AgentId == agent.Id && (p.WorkStatus == WorkStatus.InProgress || p.WorkStatus == WorkStatus.New))
                .Join(db.Set<LicenseUtilization>().Include(i => i.RobotLicense),
                     workItem => workItem.LicenseUtilizationId.Value,
                     lu => lu.Id,
                     (workItem, lu) => lu.RobotLicense)
                .AsNoTracking()
                .FirstOrDefaultAsync();

            });
        }

        public async Task<List<WorkItem>> GetWorkItemsWithInvalidLicensesAsync()
        {
            return await _databaseFactory.RunInTransactionAsync(async (db) =>
            {
                // Free licenses are skipped whatever their status. The result is the work items
                // that hold a paid license whose status is not Valid.
                return await db.Set<WorkItem>().AsNoTracking()
                .Where(p => p.LicenseUtilizationId != null)
                .Join(
                    db.Set<LicenseUtilization>()
                    .Include(i => i.RobotLicense)
                    .Where(p => p.RobotLicense.IsFree == false && p.RobotLicense.LicenseStatus != LicenseStatus.Valid),
                    workItem => workItem.LicenseUtilizationId.Value,
                    lu => lu.Id,
                    (workItem, lu) => workItem)
                .ToListAsync();
            });
        }

        public async Task<bool> AnyLicensesExistAsync(long workQueueId)
        {
            // This uses the same queue-to-license lookup as GetVacantLicenseAsync, but through the
            // factory rather than a caller's database.
            var robotLicensesIDs = await _databaseFactory.QueryAsync<WorkQueueRobotLicense, List<long>>(items => {
                return items.Where(p => p.WorkQueueId == workQueueId)
                        .Select(p => p.RobotLicenseId)
                        .ToListAsync();
                })!;
            // No user name is supplied and the requester is always Agent. An empty id list becomes
            // null here too.
            var licRequest = new CompetitiveLicenseRequest(string.Empty, LicenseRequester.Agent, robotLicensesIDs.Any() ? robotLicensesIDs : null);
            return await _competitiveLicenseManager.AnyLicenseExistsAsync(licRequest);
        }
    }
}
