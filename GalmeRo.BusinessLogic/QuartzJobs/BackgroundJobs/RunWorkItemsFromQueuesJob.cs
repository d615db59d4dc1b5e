/*
 * Picks pending work items from the database on each run and tries to start each one on an
 * execution agent, doing nothing while maintenance mode is on. Execute gets ordered candidate
 * records from GetTasksFromBalancerAsync and passes them one at a time to ProcessWorkItemAsync.
 * Two lists of stopped queue and definition ids are shared across the run, so later records from a
 * blocked queue or definition are skipped. Each item is checked and stamped under a named per-item
 * lock inside a database transaction. After the lock is released, a successful item is sent to its
 * agent, and a failed one is timed out, canceled or reset.
 */
using Master.Common;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.Models.Work;
using GalmeRo.BusinessLogic.Abstractions.QuartzAbstractions;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Abstractions.Services.Bll;
using GalmeRo.BusinessLogic.Exceptions;
using GalmeRo.Common.Common;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.Exceptions;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.SerializationTypes;
using GalmeRo.Infrastructure.MasterLockLib.Interfaces;
using Quartz;
using System.Text.Json;

namespace GalmeRo.BusinessLogic.QuartzJobs.BackgroundJobs;

/// <summary>
/// Quartz will not start another run of this job while one is still running, so two runs never
/// share or race over the same candidate records.
/// </summary>
[DisallowConcurrentExecution]
public class RunWorkItemsFromQueuesJob : MasterJob<RunWorkItemsFromQueuesJob>
{
    public static readonly JobKey Key = new JobKey("RunWorkItemsFromQueuesJob", "masterServices");

    private readonly IWorkService _workService;
    private readonly IWorkDefinitionsService _workDefinitionsService;
    private readonly IExecutingHostsService _hostsService;
    private readonly IMasterDatabaseFactory _masterDatabaseFactory;
    private readonly ISettingsService _settingsService;
    private readonly IWorkItemResourcesManager _workItemResourcesManager;
    private readonly IProjectService _projectService;
    private readonly IDataQueueItemsService _dataQueueItemsService;
    private readonly IExecutingAgentManager _executingAgentManager;
    private readonly IMasterLockProvider _lockProvider;

    public RunWorkItemsFromQueuesJob(IWorkService workService,
        IWorkDefinitionsService workDefinitionsService,
        IMasterDatabaseFactory masterDatabaseFactory,
        IExecutingHostsService hostsService,
        IDateTimeProvider dateTimeProvider,
        ILogger<RunWorkItemsFromQueuesJob> logger,
        ISettingsService settingsService,
        IWorkItemResourcesManager workItemResourcesManager,
        IProjectService projectService,
        IDataQueueItemsService dataQueueItemsService,
        IExecutingAgentManager executingAgentManager,
        IMasterLockProvider lockProvider) : base(Key, logger, dateTimeProvider)
    {
        _workService = workService;
        _workDefinitionsService = workDefinitionsService;
        _hostsService = hostsService;
        _masterDatabaseFactory = masterDatabaseFactory;
        _settingsService = settingsService;
        _workItemResourcesManager = workItemResourcesManager;
        _projectService = projectService;
        _dataQueueItemsService = dataQueueItemsService;
        _executingAgentManager = executingAgentManager;
        _lockProvider = lockProvider;
    }

    /// <summary>
    /// The base call runs first. An exception from any item leaves the loop, is logged and
    /// swallowed, so the remaining records and the final notification are skipped until the next
    /// run.
    /// </summary>
    public override async Task Execute(IJobExecutionContext context)
    {
        await base.Execute(context);

        try
        {
            if ((await _settingsService.GetMaintenanceModeAsync())
                .IsMaintenanceModeActivated())
            {
                return;
            }

            // These lists live for one run only. ProcessWorkItemAsync appends to them to skip the
            // rest of a strict queue once one item has been handled, or a definition whose
            // default-queue item failed.
            var stoppedWorkQueueIds = new List<long>();
            var stoppedWorkDefinitionIds = new List<long>();
            var taskQueueItemsToProcess = await GetTasksFromBalancerAsync();
            foreach (var workItemRecord in taskQueueItemsToProcess)
            {
                await ProcessWorkItemAsync(workItemRecord, stoppedWorkQueueIds, stoppedWorkDefinitionIds);
            }

            // This runs once after the loop, even when there were no candidates.
            await _workService.NotifyWorkItemsChangedAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "RunTaskQueueItems error");
        }
    }

    private async Task ProcessWorkItemAsync(WorkItemRecord workItemRecord,
        List<long> stoppedWorkQueueIds,
        List<long> stoppedWorkDefinitionIds)
    {
        if (stoppedWorkQueueIds.Contains(workItemRecord.WorkQueueId)
            || stoppedWorkDefinitionIds.Contains(workItemRecord.WorkDefinitionId))
        {
            return;
        }

        // Taken before waiting for the lock, so the stored ExecutionStartTime is when processing
        // of this item began.
        var currentDateTime = _dateTimeProvider.Now;
        WorkItemLaunchModel? workItemLaunchModel = null;

        var workItemLockName = string.Format(MasterLockNames.WorkItemLock, workItemRecord.Id);
        var workItemLock = _lockProvider.CreateLock(workItemLockName);
        // The lock covers the whole transaction and is released before the agent is contacted
        // below.
        using (workItemLock.Lock())
        {
            await _masterDatabaseFactory.RunInTransactionAsync(async (db) =>
            {
                // A strict queue allows one active item at a time, meaning one that is in progress
                // or new but already bound to an agent. The record itself may match that query,
                // hence the Id comparison. When another item is active, the model stays null and
                // the method returns at the check after the lock.
                if (workItemRecord.WorkQueueType == WorkQueueType.Strict)
                {
                    var existingInProcessWorkItem = await db.FindAsync<WorkItem>(workItem => workItem.WorkQueueId == workItemRecord.WorkQueueId
                            && (workItem.WorkStatus == WorkStatus.InProgress
                                || workItem.WorkStatus == WorkStatus.New && workItem.AgentId != null),
                        QueryInclude<WorkItem>.Empty());

                    if (existingInProcessWorkItem != null && existingInProcessWorkItem.Id != workItemRecord.Id)
                    {
                        stoppedWorkQueueIds.Add(workItemRecord.WorkQueueId);
                        return;
                    }
                }

                // The item is reloaded with its queue and definition, because the record came from
                // an earlier transaction. If the item is missing, the exception ends the whole run
                // through the catch in Execute.
                var workItem = await db.FindAsync<WorkItem>(x => x.Id == workItemRecord.Id,
                    QueryInclude<WorkItem>.Define(x => x.Include(p => p.WorkQueue).Include(p => p.WorkDefinition)))
                    ?? throw new ItemNotFoundException("WorkItem not found");

                workItemLaunchModel = new WorkItemLaunchModel
                {
                    WorkItem = workItem,
                    StartStatus = WorkItemStartStatus.Undefined,
                    WorkDefinition = await _workDefinitionsService.GetForExecutionAsync(workItem.WorkDefinitionId)
                };

                // A queue with an access group accepts only definitions in the same group, and a
                // null group accepts any. For example, queue group 5 with definition group 7 leads
                // to a cancel later on. The return here comes before the try, so nothing is
                // committed.
                if (workItem.WorkQueue.AccessGroupId != null
                    && workItem.WorkQueue.AccessGroupId
                       != workItemLaunchModel.WorkDefinition.AccessGroupId)
                {
                    workItemLaunchModel.StartStatus = WorkItemStartStatus.InvalidWorkDefinitionSettings;
                    workItemLaunchModel.StartStatusComment = workItemLaunchModel.StartStatus.GetDescription();
                    return;
                }

                // An unbound item needs a free agent. Without one, the status from the binder is
                // kept and the method returns without a commit.
                if (workItem.AgentId == null)
                {
                    workItemLaunchModel.ProjectVersion =
                        await _projectService.GetVersionAsync(
                            workItemLaunchModel.WorkDefinition, SystemMasterUser.Create());
                    var bindAgentResult = await _executingAgentManager.GetFreeAgentAsync(db, workItemLaunchModel.WorkDefinition);
                    workItemLaunchModel.Agent = bindAgentResult.Agent;

                    if (workItemLaunchModel.Agent == null)
                    {
                        workItemLaunchModel.StartStatus = bindAgentResult.StartStatus;
                        return;
                    }
                }

                // The inner try catches only decryption failures. The finally stamps the start
                // time and commits on every exit from the try, including the early returns and
                // other exceptions.
                try
                {
                    try
                    {
                        if (workItem.AgentId == null)
                        {
                            workItemLaunchModel.StartStatus = await _workItemResourcesManager.LockAsync(db, workItem, workItemLaunchModel.Agent);

                            if (workItemLaunchModel.StartStatus != WorkItemStartStatus.Success)
                            {
                                return;
                            }
                        }
                        else
                        {
                            // An already bound item reuses its reserved agent, looked up by id.
                            workItemLaunchModel.Agent = await _executingAgentManager.GetReservedAgentAsync(db, workItem.AgentId.Value);

                            if (workItemLaunchModel.Agent == null)
                            {
                                workItemLaunchModel.StartStatus = WorkItemStartStatus.ReservedAgentNotFound;
                                return;
                            }
                        }

                        // An agent that is still reserved is not started yet. StartStatus keeps
                        // its current value: Success after LockAsync for a newly bound item, or
                        // Undefined for one that was already bound. The code after the finally is
                        // skipped.
                        if (workItemLaunchModel.Agent.State == AgentState.Reserved)
                        {
                            if (workItemLaunchModel.Agent.Action == AgentAction.None
                                && workItemLaunchModel.WorkDefinition.CreateSession)
                            {
                                await _hostsService.StartAgentSessionAsync(db, workItemLaunchModel.Agent);
                            }

                            return;
                        }

                        if (workItemLaunchModel.Agent.State != AgentState.Connected)
                        {
                            return;
                        }

                        // This fetch happens only when the unbound branch has not already loaded
                        // the version.
                        workItemLaunchModel.ProjectVersion ??=
                            await _projectService.GetVersionAsync(
                                workItemLaunchModel.WorkDefinition, SystemMasterUser.Create());

                        // A null or empty parameter string yields null SentParameters instead of a
                        // deserialization error.
                        workItemLaunchModel.SentParameters = !string.IsNullOrEmpty(workItem.WorkflowSchemaParameters) ?
                            JsonSerializer.Deserialize<ParamsForSend>(workItem.WorkflowSchemaParameters) : null;

                        if (workItem.DataQueueId != null
                            && !await _dataQueueItemsService.NewQueueItemExistsAsync(workItem.DataQueueId.Value))
                        {
                            workItemLaunchModel.StartStatus = WorkItemStartStatus.DataQueueItemNotFound;
                            return;
                        }

                        // The returned model replaces the local one, so the finally block and the
                        // code after it use the prepared WorkItem.
                        workItemLaunchModel = await _workService.PrepareStartAsync(db, workItemLaunchModel);
                    }
                    catch (DecryptionException)
                    {
                        // The exception becomes a status, so the commit still happens and the item
                        // is canceled after the lock with this comment.
                        workItemLaunchModel.StartStatus = WorkItemStartStatus.DecryptionFailed;
                        workItemLaunchModel.StartStatusComment = "Attempt to decrypt credential has failed";
                    }
                }
                finally
                {
                    workItemLaunchModel.WorkItem.ExecutionStartTime = currentDateTime;
                    await db.CommitAsync();
                }

                // This is reached only when the try finished or a decryption failure was caught.
                // Whatever the outcome, the rest of this strict queue waits for the next run.
                if (workItemLaunchModel.WorkItem.WorkQueue.Type == WorkQueueType.Strict)
                {
                    stoppedWorkQueueIds.Add(workItem.WorkQueueId);
                }

                // After a failure in a default-type queue, later records of the same definition
                // are skipped for this run.
                if (workItemLaunchModel.StartStatus != WorkItemStartStatus.Success
                    && workItemLaunchModel.WorkItem.WorkQueue.Type == WorkQueueType.Default)
                {
                    stoppedWorkDefinitionIds.Add(workItem.WorkDefinitionId);
                }
            }, SystemMasterUser.Create());
        }

        // There is nothing to send when the strict-queue check left no model, or when the agent
        // received a Start action less than 180 seconds ago. For example, 100 seconds ago skips
        // the item, while 200 seconds ago lets StartStatus decide.
        if (workItemLaunchModel == null
            || (workItemLaunchModel.Agent != null
                && workItemLaunchModel.Agent.State == AgentState.Reserved
                && workItemLaunchModel.Agent.Action == AgentAction.Start
                && (_dateTimeProvider.Now - workItemLaunchModel.Agent.ActionChangeTime).TotalSeconds < 180))
        {
            return;
        }

        if (workItemLaunchModel.StartStatus == WorkItemStartStatus.Success)
        {
            await _workService.NotifyWorkItemChangeAsync(workItemLaunchModel.WorkItem);
            // AfterTaskStarting runs only when the agent accepted the start.
            if (await _workService.SendStartToAgentAsync(workItemLaunchModel, workItemLaunchModel.ParametersString))
            {
                await _workService.AfterTaskStarting(workItemLaunchModel);
            }
        }
        else
        {
            await ProcessUnsuccessfulWorkItemAsync(workItemLaunchModel);
        }
    }

    /// <summary>
    /// The candidate list is built in one transaction and in three ordered groups, each sorted by
    /// id. First come new items already bound to an agent, then the oldest unbound new item per
    /// definition in the default queue, then all unbound new items in other queues. For example, if
    /// the default queue holds items 4 and 9 for definition A and item 6 for definition B, only 4
    /// and 6 are added.
    /// </summary>
    private async Task<List<WorkItemRecord>> GetTasksFromBalancerAsync()
    {
        var include = QueryInclude<WorkItem>.Define(x => x.Include(i => i.WorkQueue));
        return await _masterDatabaseFactory.RunInTransactionAsync(async (db) =>
        {
            var taskList = await db.FindAll<WorkItem>(x => x.WorkStatus == WorkStatus.New && x.AgentId != null, include)
                .OrderBy(p => p.Id)
                .Select(x => new WorkItemRecord(x.Id, x.WorkDefinitionId, x.WorkQueueId, x.WorkQueue.Type, x.AgentId))
                .ToListAsync();

            // Taking the minimum id per definition means each definition gets at most one unbound
            // default-queue item per run.
            var defaultWorkItemIds = await db.FindAll<WorkItem>(item => item.WorkQueueId == WorkQueues.DefaultWorkQueueId
                                                                        && item.WorkStatus == WorkStatus.New && item.AgentId == null, include)
                .GroupBy(x => x.WorkDefinitionId)
                .Select(x => x.Min(p => p.Id)).ToListAsync();

            taskList.AddRange(await db.FindAll<WorkItem>(x => defaultWorkItemIds.Contains(x.Id), include)
                .OrderBy(p => p.Id)
                .Select(x => new WorkItemRecord(x.Id, x.WorkDefinitionId, x.WorkQueueId, x.WorkQueue.Type, x.AgentId))
                .ToListAsync());

            taskList.AddRange(await db.FindAll<WorkItem>(x =>
                    x.WorkStatus == WorkStatus.New &&
                    x.WorkQueueId != WorkQueues.DefaultWorkQueueId && x.AgentId == null,
                    QueryInclude<WorkItem>.Define(x => x.Include(i => i.WorkQueue)))
                .OrderBy(p => p.Id)
                .Select(x => new WorkItemRecord(x.Id, x.WorkDefinitionId, x.WorkQueueId, x.WorkQueue.Type, x.AgentId)).ToListAsync());

            return taskList;
        }, SystemMasterUser.Create());
    }

    /// <summary>
    /// The timeout check comes first and overrides the status. For example, an item created at
    /// 10:00 with a 30-minute timeout is marked TimedOut once processed after 10:30. When the
    /// timeout is null, the lifted comparison is false and the check is skipped.
    /// </summary>
    private async Task ProcessUnsuccessfulWorkItemAsync(WorkItemLaunchModel workItemLaunchModel)
    {
        if (workItemLaunchModel.WorkItem.WorkDefinition.WorkQueueStartTimeout > 0
            && workItemLaunchModel.WorkItem.CreationTime.AddMinutes(workItemLaunchModel.WorkItem.WorkDefinition.WorkQueueStartTimeout.Value)
                < _dateTimeProvider.Now)
        {
            await _workService.FinishWorkAsync(new WorkItemFinishModel(workItemLaunchModel.WorkItem.Id, WorkStatus.TimedOut));
        }
        else if (workItemLaunchModel.StartStatus == WorkItemStartStatus.DataQueueItemNotFound
                || workItemLaunchModel.StartStatus == WorkItemStartStatus.DecryptionFailed
                || workItemLaunchModel.StartStatus == WorkItemStartStatus.InvalidWorkDefinitionSettings)
        {
            // These statuses cannot succeed on a retry, so the item is canceled with its comment.
            // Any other status resets the item.
            await _workService.FinishWorkAsync(new WorkItemFinishModel(workItemLaunchModel.WorkItem.Id,
                WorkStatus.Canceled, Comment: workItemLaunchModel.StartStatusComment));
        }
        else
        {
            await _workService.ResetWorkItemAsync(workItemLaunchModel);
        }
    }

    /// <summary>
    /// This is a small snapshot from the balancer query. The queue type is carried along so the
    /// strict-queue check can run before the item is reloaded.
    /// </summary>
    private record WorkItemRecord(long Id, long WorkDefinitionId, long WorkQueueId, WorkQueueType WorkQueueType, long? AgentId);
}
