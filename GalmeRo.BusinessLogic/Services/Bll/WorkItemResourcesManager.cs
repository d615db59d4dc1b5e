/*
 * Binds a work item to an agent and a license, and undoes that binding. LockAsync locks the agent,
 * reserves a vacant license, then links the work item, agent and license in the given database.
 * ReleaseAsync frees the license and the agent again. The overloads that take a database save
 * changes without committing, so the caller owns the transaction, while ReleaseAsync(WorkItem)
 * takes a lock named by work item id and commits its own transaction.
 */
using Microsoft.FeatureManagement;
using GalmeRo.BusinessLogic.Abstractions.Models.CompetitiveLicenses;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Abstractions.Services.Bll;
using GalmeRo.BusinessLogic.Abstractions.Services.License;
using GalmeRo.Common.Configuration;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Infrastructure.MasterLockLib.Interfaces;

namespace GalmeRo.BusinessLogic.Services.Bll
{
    public class WorkItemResourcesManager : IWorkItemResourcesManager
    {
        private readonly IMasterDatabaseFactory _masterDatabaseFactory;
        private readonly IWorkItemLicenseManager _workItemLicenseManager;
        private readonly global::Master.Common.IDateTimeProvider _dateTimeProvider;
        private readonly IAgentLocker _agentLocker;
        private readonly IMasterLockProvider _lockProvider;

        public WorkItemResourcesManager(
            IMasterDatabaseFactory masterDatabaseFactory,
            IWorkItemLicenseManager workItemLicenseManager,
            global::Master.Common.IDateTimeProvider dateTimeProvider,
            IAgentLocker agentLocker,
            IMasterLockProvider lockProvider)
        {
            _masterDatabaseFactory = masterDatabaseFactory;
            _workItemLicenseManager = workItemLicenseManager;
            _dateTimeProvider = dateTimeProvider;
            _agentLocker = agentLocker;
            _lockProvider = lockProvider;
        }

        public async Task<WorkItemStartStatus> LockAsync(IMasterDataBase db, WorkItem workItem, Agent agent)
        {
            // Lock agent first
            var lockId = Guid.NewGuid();
            // An agent that already holds a work item is rejected before Lock is tried; otherwise
            // Lock must succeed. Either failure returns AgentIsBusy without touching any license.
            if (agent.CurrentWorkItemId is not null ||
                !_agentLocker.Lock(agent, ref lockId))
            {
                return WorkItemStartStatus.AgentIsBusy;
            }

            var request = new WorkItemCompetitiveLicenseRequest(workItem, LicenseRequester.Agent, "");
            LicenseUtilization lockedLicense = await _workItemLicenseManager.GetVacantLicenseAsync(db, request);
            if (lockedLicense is null)
            {
                // With no vacant license, the agent lock taken above is released so a later
                // request can use the agent.
                _agentLocker.Release(agent);
                return WorkItemStartStatus.NoVacantLicense;
            }

            // Saves the license reservation before the work item and agent are changed; the
            // transaction is not committed here.
            await db.SaveChangesWithoutTransactionCommitAsync();
            
            workItem.AgentId = agent.Id;
            workItem.ClientVersion = agent.ClientVersion;
            workItem.LicenseUtilizationId = lockedLicense.Id;
            db.Update(workItem);
               
            // Marks the agent busy with this work item's id, and the work item and agent are saved
            // together below.
            agent.Busy(workItem.Id);            
            db.Update(agent);

            await db.SaveChangesWithoutTransactionCommitAsync();

            return WorkItemStartStatus.Success;
        }
        
        public async Task ReleaseAsync(IMasterDataBase db, WorkItem workItem)
        {
            // The license is unlocked by work item id even when no agent is set, and this method
            // itself does not save db.
            await _workItemLicenseManager.UnlockLicenseAsync(db, workItem.Id);

            if (workItem.AgentId.HasValue)
            {
                var agent = await db.GetByIdOrThrowAsync<Agent>(workItem.AgentId.Value);
                // Frees the agent in the locker and then on the entity, stamping the release with
                // the current time from the date provider.
                _agentLocker.Release(agent);
                agent.Release(_dateTimeProvider.Now);
                db.Update(agent);
            }
        }
        
        public async Task ReleaseAsync(WorkItem workItem)
        {
            if (workItem is null) return;

            // The lock name is built from the work item id, so concurrent releases of the same
            // work item run one at a time.
            var workItemLock = _lockProvider.CreateLock(string.Format(MasterLockNames.WorkItemLock, workItem.Id));
            using (workItemLock.Lock())
            {
                await _masterDatabaseFactory.RunInTransactionAsync(async db =>
                {
                    // Reloads the work item inside the transaction, so the release works on the
                    // stored state rather than on the passed instance.
                    var workItemTransaction = await db.GetByIdAsync<WorkItem>(workItem.Id);
                    await ReleaseAsync(db, workItemTransaction);
                    await db.CommitAsync();
                });
            }
        }

        public async Task<RobotLicense> GetLockedLicenseAsync(Agent agent)
        {
            return await _workItemLicenseManager.GetLockedLicenseAsync(agent);
        }
        
        public async Task ReleaseIfLockedAsync(IMasterDataBase db, WorkItem workItem)
        {
            // Without an assigned agent nothing is released, not even the license.
            if (workItem.AgentId is null)
            {
                return;
            }

            await ReleaseAsync(db, workItem);
        }
    }
}
