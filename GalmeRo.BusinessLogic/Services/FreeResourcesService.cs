/*
 * On a non-cluster startup, resets state left over from the previous run. User session claims are
 * deleted first, in their own transaction. Then one transaction, retried on concurrent updates,
 * resets every agent, deletes connected-host rows, closes open license utilizations, frees
 * licenses and completes in-progress work items. The release steps only stage changes on the
 * shared db, and the single CommitAsync at the end writes them together; each retry runs all the
 * queries again from the start.
 */
using System;
using Master.Common;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Common;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.Exceptions;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Common.Extensions;

namespace GalmeRo.BusinessLogic.Services
{
    public class FreeResourcesService : IFreeResourcesService
    {
        private readonly IMasterDatabaseFactory _databaseFactory;
        private readonly ILogger<FreeResourcesService> _logger;
        private readonly IConfiguration _configuration;
        private readonly IDateTimeProvider _dateTimeProvider;
        private readonly IWorkItemsService _workItemsService;

        public FreeResourcesService(
            IMasterDatabaseFactory databaseFactory,
            ILogger<FreeResourcesService> logger,
            IConfiguration configuration,
            IDateTimeProvider dateTimeProvider,
            IWorkItemsService workItemsService)
        {
            _databaseFactory = databaseFactory;
            _logger = logger;
            _configuration = configuration;
            _dateTimeProvider = dateTimeProvider;
            _workItemsService = workItemsService;
        }

        public async Task StartAsync()
        {
            _logger.LogInformation("Executing SERVICE on startup 'FreeResources'");
            // Captured once before the retry loop, so every attempt stamps the same time on
            // license utilizations and completed work items.
            var now = _dateTimeProvider.Now;
            // In a cluster nothing is reset, not even session claims; only the log line above is
            // written.
            if (_configuration.IsCluster())
            {
                return;
            }

            // Clear stale session claims on startup
            await ClearUserSessionClaimsAsync();

            // Allows up to 10 attempts, 3 seconds apart. A ConcurrentUpdateException on the tenth
            // attempt is rethrown to the caller, and any other exception leaves the loop at once.
            const int maxAttempts = 10;
            for (var attempt = 1; attempt <= maxAttempts; attempt++)
            {
                try
                {
                    await _databaseFactory.RunInTransactionAsync(async db =>
                    {
                        await ReleaseAgentsAsync(db);
                        await ReleaseHostsAsync(db);
                        await ReleaseLicensesAsync(db, now);
                        await CompleteWorkItemsAsync(db, now);
                        await db.CommitAsync();
                    }, SystemMasterUser.Create());
                    break;
                }
                catch (ConcurrentUpdateException)
                {
                    if (attempt == maxAttempts)
                    {
                        throw;
                    }

                    await Task.Delay(TimeSpan.FromSeconds(3));
                }
            }
        }

        private async Task ReleaseAgentsAsync(IMasterDataBase db)
        {
            // Every agent is loaded, whatever its state. Detailed is included because AgentInfo is
            // cleared on it below.
            var agents = await db.FindAll<Agent>(
                    a => true,
                    QueryInclude<Agent>.Define(x => x
                        .Include(p => p.Detailed)))
                .ToListAsync();
            if (agents.Any())
            {
                // Returns each agent to an idle, session-less state with no client version and no
                // current work item.
                foreach (var agent in agents)
                {
                    agent.Action = AgentAction.None;
                    agent.State = AgentState.None;
                    agent.UsedSession = false;
                    agent.ClientVersion = string.Empty;
                    agent.Detailed.AgentInfo = string.Empty;
                    agent.CurrentWorkItemId = null;
                    db.Update(agent);
                }
            }
            
            _logger.LogInformation("Free connected agents on startup.");
        }

        private async Task ReleaseHostsAsync(IMasterDataBase db)
        {
            // Deletes every ConnectedHost row with a nonzero Id, so no host counts as connected
            // until a new row is inserted for it.
            var connectedHosts = await db.FindAll<ConnectedHost>(h => h.Id != 0).ToListAsync();
            db.RemoveRange(connectedHosts);
        }

        private async Task ReleaseLicensesAsync(IMasterDataBase db, DateTime time)
        {
            // An open utilization is one whose UtilizeEndTime is null. Each is closed at the
            // startup time, and the log lists their RobotLicenseId values, for example "3, 7".
            var utilizations = await db.FindAll<LicenseUtilization>(w => w.UtilizeEndTime == null).ToArrayAsync();
            if (utilizations.Length != 0)
            {
                foreach (var utilization in utilizations)
                {
                    utilization.UtilizeEndTime = time;
                    db.Update(utilization);
                }

                var ids = string.Join(", ", utilizations.Select(s => s.RobotLicenseId.ToString()));
                _logger.LogInformation("Unlocked licenses with database id: {0}", ids);
            }

            // Runs independently of the utilizations above: every license still marked as taken is
            // set free, even one with no open utilization.
            var robotLicenses = await db.FindAll<RobotLicense>(license => license.IsFree == false).ToArrayAsync();
            foreach (var robotLicense in robotLicenses)
            {
                robotLicense.IsFree = true;
                db.Update(robotLicense);
            }
        }

        private async Task CompleteWorkItemsAsync(IMasterDataBase db, DateTime time)
        {
            // Hands the in-progress items, the same db and the startup time to the work-items
            // service with a fixed restart reason. An empty array is passed on as well.
            var workItems = await db.FindAll<WorkItem>(w => w.WorkStatus == WorkStatus.InProgress).ToArrayAsync();
            await _workItemsService.CompleteWorkItemsAsync(db, workItems, time, "Stopped due to Master restart");
        }

        private async Task ClearUserSessionClaimsAsync()
        {
            await _databaseFactory.RunInTransactionAsync(async db =>
            {
                // Matches claims of type LastSessionId or LastActivityDate for all users.
                // CommitAsync runs only when at least one claim was found, and this transaction is
                // outside the retry loop.
                var sessionClaims = await db.Set<IdentityUserClaim<string>>()
                    .Where(c => c.ClaimType == "LastSessionId" ||
                                c.ClaimType == "LastActivityDate")
                    .ToListAsync();

                if (sessionClaims.Count > 0)
                {
                    db.Set<IdentityUserClaim<string>>().RemoveRange(sessionClaims);
                    await db.CommitAsync();
                    _logger.LogInformation(
                        "Cleared {Count} user session claims (LastSessionId/LastActivityDate) on startup",
                        sessionClaims.Count);
                }
            });
        }
    }
}
