/*
 * Coordinates the life of work items, which are queued runs of a work definition executed by robot
 * agents. A start request is checked against maintenance mode, queue limits, agents and licenses,
 * then queued as a New item under a distributed lock. PrepareStartAsync checks the master license
 * and builds the robot's parameters, and SendStartToAgentAsync pushes the project to the agent.
 * Stop, soft stop, timeout and finish paths take a per-item lock from IMasterLockProvider before
 * changing status inside a database transaction. Each status change is broadcast to clients
 * through the data event hub and the internal work state observable.
 */
using System.Text;
using Microsoft.Extensions.Logging;
using Microsoft.FeatureManagement;
using Microsoft.EntityFrameworkCore;
using NuGet.Versioning;
using Master.Common;
using Quartz;
using System.Text.Json;
using GalmeRo.BusinessLogic.Abstractions.Models.Logs;
using GalmeRo.BusinessLogic.Abstractions.Models.Work;
using GalmeRo.BusinessLogic.Abstractions.Models.WorkItem;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Abstractions.Services.Bll;
using GalmeRo.BusinessLogic.Abstractions.Services.License;
using GalmeRo.BusinessLogic.QuartzJobs.TasksJobs;
using GalmeRo.Common.Common;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.SerializationTypes;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.EventHandling.Abstractions.Models.Messages;
using GalmeRo.EventHandling.Abstractions.Services.Internal;
using GalmeRo.Infrastructure.MasterLockLib.Interfaces;
using EVVIVIO.Utilities.QLicenseCore;
using LogLevel = GalmeRo.Common.Models.LogLevel;
using StatusLog = GalmeRo.Workflows.Contracts.Models.Enums.StatusLog;

namespace GalmeRo.BusinessLogic.Services;

public partial class WorkService : IWorkService
{
    /// <summary>
    /// Opens the transactions and queries used by every method; methods that receive an
    /// IMasterDataBase instead take part in the caller's transaction.
    /// </summary>
    private readonly IMasterDatabaseFactory _databaseFactory;
    private readonly IAgentHubService _agentHubService;
    private readonly IDataEventHubService _dataEventHubService;
    /// <summary>
    /// Logs with the IWorkService category even though it is held by the implementation.
    /// </summary>
    private readonly ILogger<IWorkService> _logger;
    private readonly IWorkItemLogsService _workItemLogsService;
    private readonly IAuditService _auditService;
    private readonly IMasterLicenseManager _masterLicenseManager;
    private readonly IWorkItemLicenseManager _workItemLicenseManager;
    /// <summary>
    /// Releases the agent or resources held by an item whenever that item is reset, cancelled or
    /// finished.
    /// </summary>
    private readonly IWorkItemResourcesManager _workItemResourcesManager;
    private readonly IAgentsService _agentsService;
    private readonly IExecutingAgentManager _executingAgentManager;
    private readonly IExecutingHostsService _hostsService;
    /// <summary>
    /// Tells PrepareStartAsync whether a soft stop of the definition is still running, so that no
    /// new item is started during it.
    /// </summary>
    private readonly IWorkSoftStopRecordService _workSoftStopRecordService;
    private readonly IProjectService _projectService;
    private readonly IQuartzService _quartzService;
    /// <summary>
    /// Reads the "TaskItemsLimitWithLock" flag, which picks the lock key for queuing, and the
    /// "ProjectHashSum" flag, which picks how the project reaches the agent.
    /// </summary>
    private readonly IFeatureManager _featureManager;
    /// <summary>
    /// Supplies named distributed locks: per work item for status changes, and per definition or
    /// data queue for queuing.
    /// </summary>
    private readonly IMasterLockProvider _lockProvider;
    private readonly IWorkItemsService _workItemsService;
    private readonly ISettingsService _settingsService;
    private readonly IEncryptionService _encryptionService;
    private readonly IDateTimeProvider _dateTimeProvider;
    /// <summary>
    /// Receives a WorkStateChangedMessage after each successful finish, including whether the item
    /// will be repeated and the id of the copy.
    /// </summary>
    private readonly InternalEventObservable<WorkStateChangedMessage> _workStateEventObservable;

    public WorkService(IMasterDatabaseFactory databaseFactory,
        IAgentHubService agentHubService,
        IDataEventHubService dataEventHubService,
        ILogger<IWorkService> logger,
        IWorkItemLogsService workItemLogsService,
        IAuditService auditService,
        IMasterLicenseManager masterLicenseManager,
        IWorkItemLicenseManager workItemLicenseManager,
        IWorkItemResourcesManager workItemResourcesManager,
        IAgentsService agentsService,
        IExecutingAgentManager executingAgentManager,
        IExecutingHostsService hostsService,
        IWorkSoftStopRecordService workSoftStopRecordService,
        IProjectService projectService,
        IQuartzService quartzService,
        IFeatureManager featureManager,
        IMasterLockProvider lockProvider,
        IWorkItemsService workItemsService,
        ISettingsService settingsService,
        IEncryptionService encryptionService,
        IDateTimeProvider dateTimeProvider,
        InternalEventObservable<WorkStateChangedMessage> workStateEventObservable)
    {
        _databaseFactory = databaseFactory;
        _agentHubService = agentHubService;
        _dataEventHubService = dataEventHubService;
        _auditService = auditService;
        _masterLicenseManager = masterLicenseManager;
        _workItemLicenseManager = workItemLicenseManager;
        _workItemResourcesManager = workItemResourcesManager;
        _logger = logger;
        _workItemLogsService = workItemLogsService;
        // Makes the legacy code page encodings available to the whole process; the registration
        // runs again on every construction of the service.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        _agentsService = agentsService;
        _executingAgentManager = executingAgentManager;
        _hostsService = hostsService;
        _projectService = projectService;
        _workSoftStopRecordService = workSoftStopRecordService;
        _quartzService = quartzService;
        _featureManager = featureManager;
        _lockProvider = lockProvider;
        _workItemsService = workItemsService;
        _settingsService = settingsService;
        _encryptionService = encryptionService;
        _dateTimeProvider = dateTimeProvider;
        _workStateEventObservable = workStateEventObservable;
    }

    /// <summary>
    /// Returns the first failed check in a fixed order: queue limit, then agents, then licenses.
    /// For example, with WorkQueueMaxUnhandledElements = 5 and five New or InProgress items, it
    /// returns NotAddedToQueueByWorkQueueLimit. A limit of null or 0 means no limit.
    /// </summary>
    private async Task<WorkItemStartStatus> ValidateWorkDefinition(WorkLaunchModel workLaunchModel)
    {
        var workDefinition = await _databaseFactory.GetByIdOrThrowAsync<WorkDefinition>(
            workLaunchModel.WorkDefinitionId, QueryInclude<WorkDefinition>.Empty(), workLaunchModel.User);

        // Only New and InProgress items of this definition in its queue count toward the limit;
        // finished items do not.
        if (workDefinition.WorkQueueMaxUnhandledElements != null)
        {
            var itemCount = await _workItemsService.CountItemsAsync(new WorkQueueItemsFilter
            {
                WorkQueueId = workDefinition.WorkQueueId,
                WorkDefinitionId = workDefinition.Id,
                Statuses = new[] { WorkStatus.New, WorkStatus.InProgress }
            });

            if (itemCount >= workDefinition.WorkQueueMaxUnhandledElements &&
                workDefinition.WorkQueueMaxUnhandledElements > 0)
            {
                return WorkItemStartStatus.NotAddedToQueueByWorkQueueLimit;
            }
        }

        // When the caller does not ask for resource validation, the agent and license checks are
        // skipped and only the queue limit applies.
        if (!workLaunchModel.ValidateResources)
        {
            return WorkItemStartStatus.Success;
        }

        if (!await _executingAgentManager.AnyAgentsExistAsync(workDefinition))
        {
            return WorkItemStartStatus.AgentsForStartNotFound;
        }

        if (!await _workItemLicenseManager.AnyLicensesExistAsync(workDefinition.WorkQueueId))
        {
            return WorkItemStartStatus.NoVacantLicense;
        }

        return WorkItemStartStatus.Success;
    }

    /// <summary>
    /// Entry point for starting a definition: it rejects the start in maintenance mode, validates,
    /// and then queues exactly one New item. Starting on an agent happens later through
    /// PrepareStartAsync and SendStartToAgentAsync.
    /// </summary>
    public async Task<HandleWorkStartResult> HandleWorkStartAsync(WorkLaunchModel workLaunchModel,
        CancellationToken cancellationToken)
    {
        var maintenanceMode = await _settingsService.GetMaintenanceModeAsync();
        if (maintenanceMode.IsMaintenanceModeActivated())
        {
            return new(WorkItemStartStatus.MaintenanceModeActivated);
        }

        var status = await ValidateWorkDefinition(workLaunchModel);
        if (status != WorkItemStartStatus.Success)
        {
            return new(status);
        }

        // DataQueueId is null here, so when the feature flag is off, every start of this kind
        // shares the same data-queue lock name.
        var ids = await AddItemsToWorkQueue(new WorkItemsForDataQueueModelCreate
        {
            WorkDefinitionId = workLaunchModel.WorkDefinitionId,
            WorkItemsCount = 1,
            WorkflowSchemaId = workLaunchModel.WorkflowSchemaId,
            WorkflowSchemaIdBlockId = workLaunchModel.WorkflowSchemaBlockId,
            DataQueueId = null,
            SentParameters = workLaunchModel.SentParameters,
            StartType = workLaunchModel.StartType
        }, cancellationToken);

        // An empty id list means the queuing step added nothing, and that is reported to the
        // caller as the queue limit.
        if (!ids.Any())
        {
            return new(WorkItemStartStatus.NotAddedToQueueByWorkQueueLimit);
        }

        return new(WorkItemStartStatus.AddedToQueue, ids.First());
    }

    /// <summary>
    /// Stages the changes that move a queued item onto an agent, and reports any refusal through
    /// StartStatus rather than by throwing. The agent and work item are only passed to db.Update
    /// here and nothing is committed, so the caller's transaction decides whether the start takes
    /// effect. Refusal cases, in order: invalid master license, already running in the default
    /// queue, soft stop in progress.
    /// </summary>
    public async Task<WorkItemLaunchModel> PrepareStartAsync(IMasterDataBase db,
        WorkItemLaunchModel workLaunchModel)
    {
        // Check license
        var result = await _masterLicenseManager.ValidateCurrentMasterLicenseAsync(db);
        // A null license result also counts as invalid, because the null-conditional comparison
        // yields null, which is not equal to Valid.
        if (result?.Status != LicenseStatus.Valid)
        {
            workLaunchModel.StartStatus = WorkItemStartStatus.InvalidMasterLicense;
            return workLaunchModel;
        }

        // Waits two seconds before the remaining checks run.
        await Task.Delay(2000);

        // If only one work of this definition is allowed
        if (workLaunchModel.WorkItem.WorkQueueId == WorkQueues.DefaultWorkQueueId && await IsInProgressAsync(db, workLaunchModel.WorkDefinition))
        {
            workLaunchModel.StartStatus = WorkItemStartStatus.WorkAlreadyInProgress;
            return workLaunchModel;
        }

        // Soft stop
        if (await _workSoftStopRecordService.IsWorkSoftStoppingAsync(db, workLaunchModel.WorkDefinition.Id))
        {
            workLaunchModel.StartStatus = WorkItemStartStatus.SoftStopIsInProcess;
            return workLaunchModel;
        }

        // With no parameters from the caller, the full parameter set is built from the definition;
        // otherwise the caller's parameters are completed and serialized.
        if (workLaunchModel.SentParameters == null)
        {
            workLaunchModel.ParametersString =
                $"{await CreateSentParameters(workLaunchModel.WorkDefinition, workLaunchModel.Agent)}";
        }
        else
        {
            // Missing screen sizes become 0 on this path through GetValueOrDefault, whereas
            // GetParamsForSend falls back to the AgentConstants defaults.
            if (workLaunchModel.Agent.Detailed.WithCredential)
            {
                workLaunchModel.SentParameters.AgentLogin = workLaunchModel.Agent.Detailed.Login;
                workLaunchModel.SentParameters.AgentPassword =
                    await _encryptionService.DecryptValue(workLaunchModel.Agent.Detailed.Password);
                workLaunchModel.SentParameters.ScreenWidth =
                    workLaunchModel.Agent.Detailed.ScreenWidth.GetValueOrDefault();
                workLaunchModel.SentParameters.ScreenHeight =
                    workLaunchModel.Agent.Detailed.ScreenHeight.GetValueOrDefault();
            }

            SetLogMode(workLaunchModel.SentParameters, workLaunchModel.WorkDefinition);

            // Only parameters that carry a DelayLoadedDataId have their value fetched now,
            // resolved for this agent; the others are sent as given.
            foreach (var complexTaskParameters in workLaunchModel.SentParameters.TaskParameters)
            {
                if (complexTaskParameters.DelayLoadedDataId.HasValue)
                {
                    await DelayLoadParameter(db, complexTaskParameters, workLaunchModel.Agent);
                }
            }

            workLaunchModel.ParametersString = JsonSerializer.Serialize(workLaunchModel.SentParameters);
        }

        // Update agent
        workLaunchModel.Agent.StartWork(workLaunchModel.WorkItem.Id, _dateTimeProvider.Now);
        db.Update(workLaunchModel.Agent);

        // Update work item
        workLaunchModel.WorkItem.WorkStatus = WorkStatus.InProgress;
        // Records which project version is actually being run by this item.
        workLaunchModel.WorkItem.ProjectVersionId = workLaunchModel.ProjectVersion.Id;
        db.Update(workLaunchModel.WorkItem);

        workLaunchModel.StartStatus = WorkItemStartStatus.Success;

        return workLaunchModel;
    }

    /// <summary>
    /// Runs once the start has gone through: it refreshes the queue counts and, if the definition
    /// has a positive ExecutionTimeout, schedules a one-off stop job. A null timeout fails the
    /// comparison, so no job is scheduled. For example, a timeout of 300 schedules
    /// StopWorkItemByTimeoutJob to fire five minutes later for this item.
    /// </summary>
    public async Task AfterTaskStarting(WorkItemLaunchModel workItemLaunchModel)
    {
        await NotifyWorkItemStatusChangedAsync(workItemLaunchModel.WorkItem.WorkDefinitionId);

        // Stop execution by timeout if execution timeout is positive
        if (workItemLaunchModel.WorkDefinition.ExecutionTimeout > 0)
        {
            var stopWorkItemModel = new StopWorkItemByTimeoutJobModel
            {
                WorkItemId = workItemLaunchModel.WorkItem.Id
            };
            // The work item id is appended to the job key name so that each item gets its own
            // delayed job rather than sharing one.
            await _quartzService.FireAndForgetWithDelayAsync<StopWorkItemByTimeoutJob>(
                TimeSpan.FromSeconds(workItemLaunchModel.WorkDefinition.ExecutionTimeout.Value),
                new JobKey(StopWorkItemByTimeoutJob.Key.Name + workItemLaunchModel.WorkItem.Id, StopWorkItemByTimeoutJob.Key.Group), stopWorkItemModel);
        }
    }

    /// <summary>
    /// Inserts count New items in one transaction and returns their ids read after commit. All
    /// items share one UTC creation timestamp and the same serialized parameters. Counts are
    /// broadcast only after the transaction has finished.
    /// </summary>
    private async Task<List<long>> AddToWorkQueue(WorkItemsForDataQueueModelCreate model,
        WorkDefinition workDefinition,
        int count,
        CancellationToken cancellationToken)
    {
        var ids = await _databaseFactory.RunInTransactionAsync(async db =>
        {
            var date = DateTime.SpecifyKind(_dateTimeProvider.Now, DateTimeKind.Utc);
            var parameters = JsonSerializer.Serialize(model.SentParameters);
            var items = Enumerable.Range(0, count)
                .Select(p => new WorkItem
                {
                    WorkQueueId = workDefinition.WorkQueueId,
                    StartType = model.StartType,
                    WorkStatus = WorkStatus.New,
                    CreationTime = date,
                    WorkDefinitionId = workDefinition.Id,
                    DataQueueId = model.DataQueueId,
                    WorkflowSchemaId = model.WorkflowSchemaId,
                    WorkflowSchemaBlockId = model.WorkflowSchemaIdBlockId,
                    WorkflowSchemaParameters = parameters
                })
                .ToList();

            db.InsertRange(items);

            await db.CommitAsync(cancellationToken);

            return items.Select(p => p.Id).ToList();
        });

        await NotifyWorkItemStatusChangedAsync(workDefinition.Id);

        return ids;
    }

    /// <summary>
    /// Creates work items for a given data queue and work definition.
    /// </summary>
    public async Task<List<long>> AddItemsToWorkQueue(WorkItemsForDataQueueModelCreate model,
        CancellationToken cancellationToken = default)
    {
        if (await _featureManager.IsEnabledAsync("TaskItemsLimitWithLock"))
        {
            return await AddItemsToWorkQueueWithLockTask(model, cancellationToken);
        }

        return await AddItemsToWorkQueueWithLockDataQueue(model, cancellationToken);
    }

    /// <summary>
    /// Creates work items for a given work definition with locking via task
    /// </summary>
    private async Task<List<long>> AddItemsToWorkQueueWithLockTask(WorkItemsForDataQueueModelCreate model,
        CancellationToken cancellationToken)
    {
        // Holding this per-definition lock means that two concurrent requests for the same
        // definition queue their items one after the other.
        var masterLock = _lockProvider.CreateLock($"DataQueueDistributor{model.WorkDefinitionId}");
        using (masterLock.Lock())
        {
            return await AddItemsToWorkQueueBase(model, cancellationToken);
        }
    }

    /// <summary>
    /// Creates work items for a given data queue
    /// </summary>
    private async Task<List<long>> AddItemsToWorkQueueWithLockDataQueue(WorkItemsForDataQueueModelCreate model,
        CancellationToken cancellationToken)
    {
        // Keyed by data queue, so requests for different definitions that feed from one data queue
        // are queued one after the other.
        var masterLock = _lockProvider.CreateLock($"DataQueueDistributor{model.DataQueueId}");
        using (masterLock.Lock())
        {
            return await AddItemsToWorkQueueBase(model, cancellationToken);
        }
    }

    /// <summary>
    /// Handles the robot reporting that it has finished: it writes an audit record and refreshes
    /// counts only when FinishWorkAsync actually changed the item. A finish that was already
    /// applied, or whose notifications failed, leaves IsSuccess false and nothing is audited.
    /// </summary>
    public async Task WriteRobotFinishedAsync(WorkItemFinishModel model)
    {
        var finishResult = await FinishWorkAsync(model);

        if (!finishResult.IsSuccess)
        {
            return;
        }

        // The agent name comes from the Agent navigation loaded by FinishWorkAsync and is null
        // when no agent was assigned.
        await _auditService.AddAuditRecord(
            finishResult.WorkItem.Agent?.Name,
            LoggableAction.Stop,
            "Tasks",
            finishResult.WorkItem.WorkDefinitionId.ToString(),
            $"Task was stopped due to robot's execution completion. Status: {finishResult.WorkItem.WorkStatus}",
            finishResult.WorkItem.WorkDefinition.Name);

        await NotifyWorkItemStatusChangedAsync(finishResult.WorkItem.WorkDefinitionId);
    }

    /// <summary>
    /// Stores the version string the agent reports for the item in its own short transaction.
    /// </summary>
    public async Task SetClientVersionAsync(long workItemId, string version)
    {
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            var workItem = await db.GetByIdAsync<WorkItem>(workItemId);
            workItem.ClientVersion = version;
            db.Update(workItem);
            await db.CommitAsync();
        });
    }

    /// <summary>
    /// True when any item of the definition is InProgress; PrepareStartAsync uses this to refuse a
    /// second concurrent run in the default queue.
    /// </summary>
    public async Task<bool> IsInProgressAsync(IMasterDataBase db, WorkDefinition workDefinition)
    {
        return await db.AnyAsync<WorkItem>(p => p.WorkDefinitionId == workDefinition.Id &&
                                                p.WorkStatus == WorkStatus.InProgress);
    }

    /// <summary>
    /// Reports the status of the latest item of the definition, meaning the item with the highest
    /// Id.
    /// </summary>
    public async Task<WorkStatus> GetActualWorkItemStatusAsync(WorkDefinition workDefinition,
        CancellationToken cancellationToken = default)
    {
        var ti = await GetActualWorkItemAsync(workDefinition, cancellationToken);
        if (ti == null)
        {
            // WorkStatus.Undefined means the definition has never had a work item.
            return WorkStatus.Undefined;
        }

        return ti.WorkStatus;
    }

    /// <summary>
    /// Takes the item with the highest Id as the latest one, and returns null when the definition
    /// has no items.
    /// </summary>
    public async Task<WorkItem?> GetActualWorkItemAsync(long workDefinitionId,
        CancellationToken cancellationToken = default)
    {
        return await _databaseFactory.QuerySingleAsync<WorkItem?>(items => items
                .Where(p => p.WorkDefinitionId == workDefinitionId)
                .OrderByDescending(p => p.Id)
                .FirstOrDefaultAsync(cancellationToken),
            QueryInclude<WorkItem>.Empty());
    }

    private async Task<WorkItem?> GetActualWorkItemAsync(WorkDefinition workDefinition,
        CancellationToken cancellationToken = default)
    {
        return await GetActualWorkItemAsync(workDefinition.Id, cancellationToken);
    }

    /// <summary>
    /// Returns false instead of throwing when delivery fails, and in that case also finishes the
    /// item as Failed. When finishing fails too, that error is only logged, so the caller still
    /// gets false.
    /// </summary>
    public async Task<bool> SendStartToAgentAsync(WorkItemLaunchModel workLaunchModel, string? sentParameters)
    {
        // To avoid underutilization of robots when worker crashes
        // we send project bytes directly to a robot.

        try
        {
            // Use hash-based transfer if feature flag is enabled and file is stored via new system
            if (workLaunchModel.ProjectVersion.FileId.HasValue && await _featureManager.IsEnabledAsync("ProjectHashSum"))
            {
                await _agentHubService.RunRobotWithoutProjectBinaryAsync(
                    workLaunchModel.Agent.ClientId,
                    workLaunchModel.ProjectVersion.FileId.Value.ToString(),
                    workLaunchModel.ProjectVersion.HashSum,
                    workLaunchModel.ProjectVersion.EntryPoint,
                    sentParameters);
            }
            else
            {
                // Fallback to legacy byte[]-based transfer
                await using var fileStream =
                    await _projectService.GetFileAsync(workLaunchModel.ProjectVersion);
                await _agentHubService.RunRobotAsync(workLaunchModel.Agent.ClientId,
                    fileStream.ToBytes(),
                    workLaunchModel.ProjectVersion.EntryPoint,
                    sentParameters);
            }
        }
        catch (Exception exc)
        {
            _logger.LogError(exc, "Cannot send task to agent.");

            // StartStatus is set on the model the caller passed in, so the caller can see why the
            // start was dropped.
            workLaunchModel.StartStatus = WorkItemStartStatus.AgentIsDisconnected;

            try
            {
                await FinishWorkAsync(
                    new WorkItemFinishModel(workLaunchModel.WorkItem.Id, WorkStatus.Failed, null,
                        "Cannot send task to agent."));
            }
            catch (Exception e)
            {
                _logger.LogError(e, "SendStartToAgentAsync Failed");
            }

            return false;
        }

        return true;
    }

    /// <summary>
    /// Builds the parameter JSON in one of two shapes depending on the agent's major version. An
    /// agent with no known version is treated as major 1 and gets the complex shape. An agent below
    /// 1 gets a flat name-to-value object with no escaping. Because Dictionary.Add is used, two
    /// parameters with the same name make the flat shape throw.
    /// </summary>
    private async Task<string> CreateSentParameters(WorkDefinition workDefinition, Agent agent)
    {
        var agentMajorVersion = 1;
        if (agent.Version != null)
        {
            agentMajorVersion = agent.Version.Major;
        }

        if (agentMajorVersion < 1)
        {
            var values = new Dictionary<string, string?>();
            foreach (var item in workDefinition.WorkDefinitionParams)
            {
                // Parameters with an empty type or type "data" take their value from the linked
                // RpaParameter; any other type sends the value stored on the definition.
                values.Add(item.Name,
                    string.IsNullOrEmpty(item.Type) || item.Type == "data"
                        ? await GetParameterValue(item.RpaParameter, agent, false)
                        : item.ParameterValue);
            }

            return JsonSerializer.Serialize(values);
        }

        // Newer agents get a typed list that is wrapped with logging mode and credentials by
        // GetParamsForSend.
        var complexParameters = new List<ComplexTaskParameters>();
        foreach (var item in workDefinition.WorkDefinitionParams)
        {
            var complexParameter = new ComplexTaskParameters();
            if (string.IsNullOrEmpty(item.Type) || item.Type == "data")
            {
                complexParameter.Name = item.Name;
                complexParameter.Value = await GetParameterValue(item.RpaParameter, agent, true);
                complexParameter.DataType = item.RpaParameter.Type.ToString();
            }
            else
            {
                complexParameter.Name = item.Name;
                // Literal values are always sent as Text with backslashes doubled; a null value
                // becomes an empty string. For example, C:\tmp is sent as C:\\tmp.
                complexParameter.Value = (item.ParameterValue ?? "").Replace("\\", "\\\\");
                complexParameter.DataType = "Text";
            }

            complexParameters.Add(complexParameter);
        }

        return JsonSerializer.Serialize(await GetParamsForSend(workDefinition, agent, complexParameters));
    }

    /// <summary>
    /// Wraps the parameter list with the task id, the logging flags and, when the agent is set to
    /// run with credentials, its login, decrypted password and screen size.
    /// </summary>
    private async Task<ParamsForSend> GetParamsForSend(WorkDefinition workDefinition, Agent agent,
        List<ComplexTaskParameters> complexParameters)
    {
        var complexObject = new ParamsForSend()
        {
            TaskParameters = complexParameters,
            TaskId = workDefinition.Id
        };

        SetLogMode(complexObject, workDefinition);

        if (agent.Detailed.WithCredential)
        {
            complexObject.AgentLogin = agent.Detailed.Login;
            complexObject.AgentPassword = await _encryptionService.DecryptValue(agent.Detailed.Password);
            // Screen sizes the agent does not have fall back to AgentConstants.ScreenWidth and
            // ScreenHeight.
            complexObject.ScreenWidth =
                agent.Detailed.ScreenWidth.HasValue ? agent.Detailed.ScreenWidth.Value : AgentConstants.ScreenWidth;
            complexObject.ScreenHeight =
                agent.Detailed.ScreenHeight.HasValue ? agent.Detailed.ScreenHeight.Value : AgentConstants.ScreenHeight;
        }

        return complexObject;
    }

    /// <summary>
    /// Loads the RpaParameter named by DelayLoadedDataId together with its per-agent values, which
    /// GetParameterValue needs in order to find this agent's override, then writes the escaped
    /// value into the parameter.
    /// </summary>
    private async Task DelayLoadParameter(IMasterDataBase db, ComplexTaskParameters parameter, Agent agent)
    {
        var rpaParameter = await db.FindAsync<RpaParameter>(p => p.Id == parameter.DelayLoadedDataId,
            QueryInclude<RpaParameter>.Define(x => x.Include(p => p.AgentParameter)));

        parameter.Value = await GetParameterValue(rpaParameter, agent, true);
    }

    /// <summary>
    /// An agent-specific value wins over the parameter's default value. Values of the two
    /// credential types are decrypted before use, and escaping doubles every backslash. For
    /// example, an agent override of a\b becomes a\\b when escape is true.
    /// </summary>
    private async Task<string?> GetParameterValue(RpaParameter rpaParameter, Agent agent, bool escape)
    {
        var value = rpaParameter.AgentParameter.Find(e => e.AgentId == agent.Id)?.Value ?? rpaParameter.Value;
        value = rpaParameter.Type is DataType.StandardCredential or DataType.AuthCredential
            ? await _encryptionService.DecryptValue(value)
            : value;

        return escape ? value.Replace(@"\", @"\\") : value;
    }

    /// <summary>
    /// Sends a hard stop to the agent assigned to the item and audits it; an item with no agent is
    /// only logged. workItem.WorkDefinition must be loaded, because its name is written into the
    /// audit record.
    /// </summary>
    public async Task SendStopToAgentAsync(WorkItem workItem)
    {
        if (!workItem.AgentId.HasValue)
        {
            _logger.LogInformation("Couldn't send SendStopToAgentAsync due to workItem {workItemId} AgentId is empty",
                workItem.Id);
            return;
        }

        // The agent is looked up only so its name can go into the audit text; a missing agent
        // leaves the name blank but the stop is still sent.
        var agent = await _agentsService.GetAgentByIdAsync(workItem.AgentId.Value, false);

        await _agentHubService.StopRobotAsync(workItem.AgentId.Value.ToString());
        await _auditService.AddAuditRecord("", LoggableAction.Stop, "Tasks",
            workItem.WorkDefinitionId.ToString(), "Stop signal was sent to agent " + agent?.Name,
            workItem.WorkDefinition.Name);
    }

    /// <summary>
    /// Broadcasts a change of one item in three ways: the item list, the item's status with its end
    /// time or else its creation time, and the definition's queue counts. Failures are logged and
    /// not passed on.
    /// </summary>
    public async Task NotifyWorkItemChangeAsync(WorkItem workItem)
    {
        try
        {
            await _dataEventHubService.WorkItemUpdateAsync(workItem.WorkDefinitionId);
            await _dataEventHubService.WorkDefinitionStatusUpdateAsync(workItem.Id, workItem.WorkDefinitionId,
                workItem.WorkStatus, workItem.ExecutionEndTime ?? workItem.CreationTime);
            await NotifyWorkItemStatusChangedAsync(workItem.WorkDefinitionId);
        }
        catch (Exception exc)
        {
            _logger.LogError(exc,
                "Attempt to notify client has failed. Method NotifyTaskHistoryChangeAsync()");
        }
    }

    /// <summary>
    /// Puts an item back to New after a start that did not go through. Under the item's lock and as
    /// the system user, it writes the StartStatus description as a log entry, releases the item's
    /// resources and detaches the agent and client version.
    /// </summary>
    public async Task ResetWorkItemAsync(WorkItemLaunchModel workItemLaunchModel)
    {
        var masterLock = _lockProvider.CreateLock(string.Format(MasterLockNames.WorkItemLock, workItemLaunchModel.WorkItem.Id));
        using (masterLock.Lock())
        {
            await _databaseFactory.RunInTransactionAsync(async db =>
            {
                var workItem = await db.GetByIdAsync<WorkItem>(workItemLaunchModel.WorkItem.Id,
                    QueryInclude<WorkItem>.Define(x => x.Include(i => i.WorkDefinition)));
                workItem.WorkStatus = WorkStatus.New;
                var date = _dateTimeProvider.Now;
                workItem.ExecutionStartTime = date;
                // The reason is logged only when the definition logs always or uses extended
                // logging, and never for NoActiveProjectVersion.
                if (workItem.WorkDefinition.LoggingMode is StatusLog.LogAlways or StatusLog.ExtendedLogging)
                {
                    if (workItemLaunchModel.StartStatus != WorkItemStartStatus.NoActiveProjectVersion)
                    {
                        await _workItemLogsService.WriteLogsAsync(db, new LogModel
                        {
                            WorkItemId = workItem.Id,
                            Message = new LogMessageModel
                            {
                                Date = date,
                                Level = LogLevel.Information,
                                Message = workItemLaunchModel.StartStatus.GetDescription()
                            }
                        });
                    }
                }

                await _workItemResourcesManager.ReleaseAsync(db, workItem);
                workItem.AgentId = null;
                workItem.ClientVersion = string.Empty;
                db.Update(workItem);
                await db.CommitAsync();
            }, SystemMasterUser.Create());
        }
    }

    public async Task NotifyWorkItemsChangedAsync()
    {
        await _dataEventHubService.WorkQueuesUpdateAsync();
    }

    /// <summary>
    /// Sends the number of New and InProgress items of the definition to clients. For example,
    /// three queued items and one running item are sent as (id, 3, 1).
    /// </summary>
    public async Task NotifyWorkItemStatusChangedAsync(long workDefinitionId)
    {
        var newCount = await _databaseFactory.CountAsync<WorkItem>(q =>
            q.WorkDefinitionId == workDefinitionId && q.WorkStatus == WorkStatus.New);

        var workingCount = await _databaseFactory.CountAsync<WorkItem>(q =>
            q.WorkDefinitionId == workDefinitionId && q.WorkStatus == WorkStatus.InProgress);

        await _dataEventHubService.WorkQueuesStatusUpdateAsync(workDefinitionId, newCount,
            workingCount);
    }

    /// <summary>
    /// Hard-stops every running item of the definition by signalling each item's agent in turn.
    /// WorkDefinition is included because SendStopToAgentAsync uses it for the audit record.
    /// </summary>
    public async Task StopAsync(long workDefinitionId)
    {
        var items = await _databaseFactory.QueryAsync<WorkItem, List<WorkItem>>(items =>
                items.Where(p => p.WorkDefinitionId == workDefinitionId && p.WorkStatus == WorkStatus.InProgress)
                    .ToListAsync(),
            QueryInclude<WorkItem>.Define(item => item.Include(p => p.WorkDefinition)));

        foreach (var workItem in items)
        {
            await SendStopToAgentAsync(workItem);
        }
    }

    /// <summary>
    /// Soft stop for a whole definition: in one transaction, queued items are cancelled at a shared
    /// UTC end time, releasing any resources they hold. Running items only get SoftStopFlag set, so
    /// they can finish on their own.
    /// </summary>
    public async Task SoftStopWorkAsync(long workDefinitionId)
    {
        var date = DateTime.SpecifyKind(_dateTimeProvider.Now, DateTimeKind.Utc);
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            var items = await db.FindAll<WorkItem>(p =>
                p.WorkDefinitionId == workDefinitionId && p.WorkStatus == WorkStatus.New,
                QueryInclude<WorkItem>.Empty()).ToArrayAsync();

            foreach (var item in items)
            {
                item.WorkStatus = WorkStatus.Canceled;
                item.ExecutionEndTime = date;
                await _workItemResourcesManager.ReleaseIfLockedAsync(db, item);
                db.Update(item);
            }

            // The filter on SoftStopFlag keeps items that are already flagged from being updated a
            // second time.
            items = await db.FindAll<WorkItem>(p =>
                    p.SoftStopFlag == false && p.WorkDefinitionId == workDefinitionId &&
                    p.WorkStatus == WorkStatus.InProgress,
                QueryInclude<WorkItem>.Empty()).ToArrayAsync();
            foreach (var item in items)
            {
                item.SoftStopFlag = true;
                db.Update(item);
            }

            await db.CommitAsync();
        });
    }

    /// <summary>
    /// Stops only an item that exists and is InProgress; a missing item or one in any other status
    /// is ignored.
    /// </summary>
    public async Task StopWorkItemAsync(long workItemId)
    {
        var item = await _databaseFactory.GetByIdAsync<WorkItem>(workItemId);

        if (item is {WorkStatus: WorkStatus.InProgress})
        {
            await SendStopToAgentAsync(item);
        }
    }

    /// <summary>
    /// Under the item's lock, flags one running item for soft stop. It does nothing if the item is
    /// missing, not InProgress, or already flagged, so repeated calls have no further effect.
    /// </summary>
    public async Task SoftStopWorkItemAsync(long workItemId)
    {
        var masterLock = _lockProvider.CreateLock(string.Format(MasterLockNames.WorkItemLock, workItemId));
        using (masterLock.Lock())
        {
            await _databaseFactory.RunInTransactionAsync(async db =>
            {
                var item = await db.GetByIdAsync<WorkItem>(workItemId);
                if (item == null || item.WorkStatus != WorkStatus.InProgress || item.SoftStopFlag)
                {
                    return;
                }

                item.SoftStopFlag = true;
                db.Update(item);

                await db.CommitAsync();
            });
        }
    }

    /// <summary>
    /// Returns each definition that has at least one InProgress item, once per definition.
    /// </summary>
    public async Task<long[]> GetAllExecutingWorkDefinitionIds()
    {
        return await _databaseFactory.QueryAsync<WorkItem, long[]>(items => items
            .Where(p => p.WorkStatus == WorkStatus.InProgress)
            .Select(p => p.WorkDefinitionId)
            .Distinct()
            .ToArrayAsync());
    }

    /// <summary>
    /// Finishes as Stopped every New item that has waited longer than its definition's
    /// WorkQueueStartTimeout in minutes. For example, with a timeout of 30, an item created at
    /// 10:00 and still New at 10:31 is stopped. A null or non-positive timeout never expires. The
    /// query runs as the system user, and each item is finished separately under its own lock.
    /// </summary>
    public async Task FinishTimedOutItemsAsync()
    {
        var date = _dateTimeProvider.Now;

        var items = await _databaseFactory.QueryAsync<WorkItem, List<WorkItem>>(items => items
                .Where(w => w.WorkStatus == WorkStatus.New &&
                            w.WorkDefinition.WorkQueueStartTimeout != null &&
                            w.WorkDefinition.WorkQueueStartTimeout > 0 &&
                            w.CreationTime.AddMinutes(w.WorkDefinition.WorkQueueStartTimeout.Value) < date)
                .ToListAsync(),
            customUser: SystemMasterUser.Create());

        foreach (var workItem in items)
        {
            await FinishWorkAsync(new WorkItemFinishModel(workItem.Id, WorkStatus.Stopped));
        }
    }

    /// <summary>
    /// Moves an item to a final status under its lock and in one transaction, then sends
    /// notifications outside both. It returns a result whose WorkItem is null when nothing changed.
    /// IsSuccess becomes true only when every notification has gone through.
    /// </summary>
    public async Task<WorkItemFinishResult> FinishWorkAsync(WorkItemFinishModel model)
    {
        var result = new WorkItemFinishResult();
        var date = DateTime.SpecifyKind(_dateTimeProvider.Now, DateTimeKind.Utc);
        var masterLock = _lockProvider.CreateLock(string.Format(MasterLockNames.WorkItemLock, model.WorkItemId));
        WorkItem? repeatCopy = null;
        using (masterLock.Lock())
        {
            result.WorkItem = await _databaseFactory.RunInTransactionAsync(async db =>
            {
                var workItem =
                    await db.GetByIdAsync<WorkItem>(model.WorkItemId,
                        QueryInclude<WorkItem>.Define(x => x.Include(p => p.WorkDefinition)
                            .Include(p => p.Agent)));

                // This is a no-op for an item that is already completed, and cancellation applies
                // only to items still New. For example, a Canceled request for an InProgress item
                // changes nothing.
                if (WorkItemStatuses.CompletedItems.Contains(workItem.WorkStatus) ||
                    (model.FinalWorkStatus == WorkStatus.Canceled && workItem.WorkStatus != WorkStatus.New))
                {
                    return null;
                }

                workItem.ExecutionEndTime = date;
                // A repeatable definition is requeued through a fresh New copy when the run was
                // timed out, stopped or failed. For example, an InProgress item finished as Failed
                // inserts a copy and is itself recorded as Failed with WillBeRepeated set.
                if (workItem.WorkDefinition.IsRepeatable)
                {
                    if (IsCancelOrSoftStop(workItem.WorkStatus, model.FinalWorkStatus) ||
                        model.FinalWorkStatus == WorkStatus.Failed)
                    {
                        repeatCopy = db.Insert(GetCopy(workItem));
                        result.WillBeRepeated = true;

                        // A timed-out or stopped item ends as Stopped, any other repeated case as
                        // Faulted. For example, an InTimedOut item finished as Faulted is recorded as
                        // Stopped.
                        workItem.WorkStatus = IsCancelOrSoftStop(workItem.WorkStatus, model.FinalWorkStatus)
                            ? WorkStatus.Stopped
                            : WorkStatus.Failed;
                    }
                    else
                    {
                        workItem.WorkStatus = model.FinalWorkStatus;
                    }
                }
                else
                {
                    workItem.WorkStatus = model.FinalWorkStatus;
                }

                // A non-empty comment is stored as an Error-level log entry with the same
                // timestamp as the end time.
                if (!string.IsNullOrEmpty(model.Comment))
                {
                    await _workItemLogsService.WriteLogsAsync(db, new LogModel
                    {
                        WorkItemId = workItem.Id,
                        Message = new LogMessageModel
                        {
                            Date = date,
                            Level = LogLevel.Error,
                            Message = model.Comment
                        }
                    });
                }

                // The soft-stop flag is cleared so that a finished item does not still look
                // flagged.
                workItem.SoftStopFlag = false;
                db.Update(workItem);
                // Resources are released only when an agent was assigned; queued items that never
                // started have nothing to release.
                if (workItem.AgentId.HasValue)
                {
                    await _workItemResourcesManager.ReleaseAsync(db, workItem);
                }

                await db.CommitAsync();

                return workItem;
            });
        }

        try
        {
            // Send notifications
            if (result.WorkItem != null)
            {
                // Subscribers learn the final status and, for a repeated item, the id of the
                // queued copy taken from the insert inside the transaction.
                await _workStateEventObservable.PublishAsync(new WorkStateChangedMessage(
                    result.WorkItem.WorkDefinitionId,
                    result.WorkItem.Id,
                    result.WorkItem.WorkStatus,
                    result.WorkItem.WorkflowSchemaBlockId,
                    model.Message,
                    result.WillBeRepeated,
                    repeatCopy?.Id));

                await _dataEventHubService.WorkItemUpdateAsync(result.WorkItem.WorkDefinitionId);
                await _dataEventHubService.WorkDefinitionStatusUpdateAsync(result.WorkItem.Id,
                    result.WorkItem.WorkDefinitionId, result.WorkItem.WorkStatus,
                    result.WorkItem.ExecutionEndTime ?? result.WorkItem.ExecutionStartTime.Value);
                await NotifyWorkItemStatusChangedAsync(result.WorkItem.WorkDefinitionId);
                result.IsSuccess = true;

                // When the result asks for it, the agent's host session is stopped after the
                // notifications.
                if (result.AgentShouldBeStopped)
                {
                    await _hostsService.StopAgentSessionAsync(result.WorkItem.AgentId!.Value);
                }
            }
        }
        catch (Exception exc)
        {
            _logger.LogError(exc,
                "Attempt to notify client has failed. Method NotifyTaskHistoryChangeAsync()");
        }

        return result;
    }

    /// <summary>
    /// Under the item's lock, marks a running item as timed out and logs why. Any other status, or
    /// a missing item, gives null and leaves the item unchanged.
    /// </summary>
    public async Task<WorkItem?> SetStatusInTimedOutAsync(long id)
    {
        var masterLock = _lockProvider.CreateLock(string.Format(MasterLockNames.WorkItemLock, id));
        using (masterLock.Lock())
        {
            var result = await _databaseFactory.RunInTransactionAsync(async db =>
            {
                var item = await db.GetByIdAsync<WorkItem>(id,
                    QueryInclude<WorkItem>.Define(i => i.Include(x => x.WorkDefinition)));

                // Only Started items become InTimedOut, still working. The end time and resource
                // release are left to a later FinishWorkAsync, which then turns the item into Stopped.
                if (item is {WorkStatus: WorkStatus.InProgress})
                {
                    item.WorkStatus = WorkStatus.InTimedOut;
                    await _workItemLogsService.WriteLogsAsync(db, new LogModel
                    {
                        WorkItemId = item.Id,
                        Message = new LogMessageModel
                        {
                            Date = _dateTimeProvider.Now,
                            Level = LogLevel.Information,
                            Message = "Stopped due to execution timeout."
                        }
                    });

                    await db.CommitAsync();
                    return item;
                }

                return null;
            });

            return result;
        }
    }

    /// <summary>
    /// Builds the repeat of an item: the same queue, start type, workflow routing, parameters and
    /// data queue, but a new UTC creation time and status New. Agent, client version and times are
    /// not copied, so the repeat starts unassigned.
    /// </summary>
    private WorkItem GetCopy(WorkItem workItem)
    {
        return new WorkItem
        {
            WorkQueueId = workItem.WorkQueueId,
            StartType = workItem.StartType,
            WorkStatus = WorkStatus.New,
            CreationTime = DateTime.SpecifyKind(_dateTimeProvider.Now, DateTimeKind.Utc),
            WorkDefinitionId = workItem.WorkDefinitionId,
            WorkflowSchemaId = workItem.WorkflowSchemaId,
            WorkflowSchemaParameters = workItem.WorkflowSchemaParameters,
            WorkflowSchemaBlockId = workItem.WorkflowSchemaBlockId,
            DataQueueId = workItem.DataQueueId
        };
    }

    /// <summary>
    /// An item already InTimedOut counts as stopped whatever final status is requested.
    /// </summary>
    internal static bool IsCancelOrSoftStop(WorkStatus currentStatus, WorkStatus finalStatus)
    {
        // For example, (InProgress, Stopped) gives true and (InProgress, Failed) gives false.
        return currentStatus == WorkStatus.InTimedOut || finalStatus == WorkStatus.Stopped;
    }

    /// <summary>
    /// Copies the definition's logging mode and turns on detailed logging for LogAlways and
    /// ExtendedLogging; for other modes IsDetailedLog keeps whatever value it already had.
    /// </summary>
    private void SetLogMode(ParamsForSend paramsForSend, WorkDefinition workDefinition)
    {
        paramsForSend.LoggingMode = workDefinition.LoggingMode;
        if (workDefinition.LoggingMode is StatusLog.LogAlways or StatusLog.ExtendedLogging)
        {
            paramsForSend.IsDetailedLog = true;
        }
    }

    /// <summary>
    /// Sends the agent's current work item to it again, for example after the agent reconnects. It
    /// finds the item through the agent's CurrentWorkItemId, takes the project version from the
    /// definition, and sends the stored WorkflowSchemaParameters string as it is. Every failure is
    /// logged and none is passed on.
    /// </summary>
    public async Task ResendWorkToAgentAsync(long agentId)
    {
        try
        {
            var agent = await _agentsService.GetAgentByIdAsync(agentId, false);
            if (agent == null || !agent.CurrentWorkItemId.HasValue)
            {
                _logger.LogInformation(
                    "Cannot resend task to agent {AgentId}: agent not found or no active work item", agentId);
                return;
            }

            _logger.LogInformation("Resending task to agent {AgentId} workItemId {WorkItemId}", agentId,
                agent.CurrentWorkItemId.Value);

            var workItem = await _databaseFactory.GetByIdAsync<WorkItem>(agent.CurrentWorkItemId.Value,
                QueryInclude<WorkItem>.Define(x => x.Include(p => p.WorkDefinition)));

            // An item or definition that cannot be loaded ends the resend with only an information
            // log.
            if (workItem == null || workItem.WorkDefinition == null)
            {
                _logger.LogInformation("Cannot resend task to agent {AgentId}: work item {WorkItemId} not found",
                    agentId, agent.CurrentWorkItemId);
                return;
            }

            // Create a minimal launch model for resending
            var workDefinition = workItem.WorkDefinition;

            // Get project version from work definition
            var projectVersion = await _projectService.GetVersionAsync(workDefinition);

            // Parse sent parameters if available
            var sentParameters = !string.IsNullOrEmpty(workItem.WorkflowSchemaParameters)
                ? JsonSerializer.Deserialize<ParamsForSend>(workItem.WorkflowSchemaParameters)
                : null;

            // Agent, item, definition and project version are the only parts that
            // SendStartToAgentAsync reads; StartStatus starts as Success so that a delivery
            // failure can overwrite it.
            var workLaunchModel = new WorkItemLaunchModel
            {
                Agent = agent,
                WorkItem = workItem,
                WorkDefinition = workDefinition,
                ProjectVersion = projectVersion,
                SentParameters = sentParameters,
                StartStatus = WorkItemStartStatus.Success
            };

            // Send to agent
            var serializedParameters = workItem.WorkflowSchemaParameters ?? string.Empty;

            // A failed delivery here finishes the item as Failed inside SendStartToAgentAsync.
            await SendStartToAgentAsync(workLaunchModel, serializedParameters);

            // This log call writes outside any transaction started in this method.
            await _workItemLogsService.WriteLogsAsync(new LogModel
            {
                WorkItemId = workItem.Id,
                Message = new LogMessageModel
                {
                    Date = _dateTimeProvider.Now,
                    Level = LogLevel.Information,
                    Message = "Retrying task send after reconnection"
                }
            });
        }
        catch (Exception exc)
        {
            _logger.LogError(exc, "Error resending task to agent {AgentId}", agentId);
        }
    }
}
