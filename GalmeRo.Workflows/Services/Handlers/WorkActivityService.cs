/*
 * Starts workflow jobs through the work service and waits for each one to reach a final status
 * reported by a state-change event. RunWorkAsync subscribes one observer, then starts each command
 * in turn and keeps a completion source per work item and activity key. The observer completes
 * that same source when a stop status arrives, so either side may create it first.
 * PrepareWorkParameters builds each job's input from the command's parameters, earlier activity
 * results and workflow parameters. Queue filling and soft stopping are passed straight to the work
 * service.
 */
using System.Collections.Concurrent;
using GalmeRo.BusinessLogic.Abstractions.Models.Work;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Common;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.SerializationTypes;
using GalmeRo.EventHandling.Abstractions.Models.Messages;
using GalmeRo.EventHandling.Abstractions.Services.Internal;
using GalmeRo.Workflows.Contracts.Extensions;
using GalmeRo.Workflows.Contracts.Models.Parameters;

namespace GalmeRo.Workflows.Services.Handlers;

internal class WorkActivityService : IWorkActivityService
{
    /// <summary>
    /// Statuses after which a job counts as finished; the observer ignores events with any other
    /// status.
    /// </summary>
    private readonly List<WorkStatus> _workStopStatuses;
    private readonly IWorkService _workService;
    private readonly WorkResultsParser _workResultsParser;
    private readonly InternalEventObservable<WorkStateChangedMessage> _workStateEventObservable;

    public WorkActivityService(IWorkService workService, InternalEventObservable<WorkStateChangedMessage> workStateEventObservable, WorkResultsParser workResultsParser)
    {
        _workStopStatuses = [WorkStatus.Succeed, WorkStatus.Stopped, WorkStatus.Canceled, WorkStatus.Disconnected, WorkStatus.Failed, WorkStatus.NoVacantLicense, WorkStatus.TimedOut];
        _workService = workService;
        _workStateEventObservable = workStateEventObservable;
        _workResultsParser = workResultsParser;
    }

    /// <summary>
    /// Returns one result per job that started with a work item id, in start order. Commands whose
    /// start fails add nothing, so the list can be shorter than runWorkCommands. The token only
    /// reaches the start calls, not the final wait.
    /// </summary>
    public async Task<List<WorkResultModel>> RunWorkAsync(List<RunWorkCommand> runWorkCommands, Dictionary<Guid, List<ActivityResult>> results, CancellationToken cancellationToken)
    {
        // Written by both the observer and the start loop, possibly at the same time, and keyed by
        // BuildUniqKey.
        var runningWorks = new ConcurrentDictionary<string, TaskCompletionSource<WorkResultModel>>();
        var trackedWorks = new List<Task<WorkResultModel>>();
        var observer = new InternalEventObserver<WorkStateChangedMessage>(async message =>
        {
            if (message.ActivityId is not null && _workStopStatuses.Contains(message.Status))
            {
                var key = BuildUniqKey(message.WorkItemId, message.ActivityId.Value);
                // GetOrAdd keeps a finish that arrives before its start call returns. TrySetResult
                // makes each key complete once only; later events for the same key are ignored.
                var tcs = runningWorks.GetOrAdd(key, _ => new TaskCompletionSource<WorkResultModel>());
                // Example: item 5 ends with WillBeRepeated and RepeatWorkItemId 6. The wait for
                // item 5 is chained to the source for item 6, and when item 6 ends without a
                // repeat, both complete with item 6's parsed result.
                if (!message.WillBeRepeated)
                {
                    tcs.TrySetResult(_workResultsParser.ParseResults(message.WorkDefinitionId, message.Result, message.Status));
                }
                else if (message.RepeatWorkItemId is long repeatWorkItemId)
                {
                    // The repeat is a new work item; its final finish completes this wait.
                    _ = runningWorks.GetOrAdd(BuildUniqKey(repeatWorkItemId, message.ActivityId.Value), _ => new TaskCompletionSource<WorkResultModel>())
                        .Task.ContinueWith(t => tcs.TrySetResult(t.Result), TaskContinuationOptions.OnlyOnRanToCompletion);
                }
            }
        });

        // The subscription is made before any job starts, so a job that finishes before its key is
        // stored is still matched once the key is looked up.
        observer.Subscribe(_workStateEventObservable, false);

        try
        {
            foreach (var runWorkCommand in runWorkCommands)
            {
                var launchModel = new WorkLaunchModel
                {
                    WorkDefinitionId = runWorkCommand.WorkDefinitionId,
                    StartType = StartType.Process,
                    WorkflowSchemaId = runWorkCommand.WorkflowSchemaId,
                    WorkflowSchemaBlockId = runWorkCommand.ActivityId,
                    SentParameters = PrepareWorkParameters(runWorkCommand.ActivityParameters, runWorkCommand.WorkflowParameters, results),
                    User = SystemMasterUser.Create()
                };

                // Starts run one after another; each is awaited before the next command's
                // parameters are built.
                var startResult = await _workService.HandleWorkStartAsync(launchModel, cancellationToken);
                if (startResult.WorkItemStartStatus is WorkItemStartStatus.Success)
                {
                    if (startResult.WorkItemId is not null)
                    {
                        // Uses the observer's key built from WorkItemId and ActivityId; if the
                        // finish arrived first, GetOrAdd returns its already completed task.
                        var key = BuildUniqKey(startResult.WorkItemId.Value, runWorkCommand.ActivityId);
                        trackedWorks.Add(runningWorks.GetOrAdd(key, _ => new TaskCompletionSource<WorkResultModel>()).Task);
                    }
                }
            }

            // Waits for every tracked job with no timeout of its own. Results come back in
            // the order the jobs were started.
            return (await Task.WhenAll(trackedWorks)).ToList();
        }
        finally
        {
            // Runs on success, exception or cancellation, so the observer stops receiving events
            // once this call ends.
            observer.Unsubscribe();
        }
    }

    /// <summary>
    /// Wraps the arguments in a create model for the work service, with queueId becoming
    /// DataQueueId.
    /// </summary>
    public async Task AddItemsToWorkQueueAsync(long workDefinitionId, int workItemsCount, long queueId, CancellationToken cancellationToken)
    {
        await _workService.AddItemsToWorkQueue(new WorkItemsForDataQueueModelCreate { WorkDefinitionId = workDefinitionId, WorkItemsCount = workItemsCount, DataQueueId = queueId }, cancellationToken);
    }

    /// <summary>
    /// Soft-stops definitions one at a time; an exception from one call ends the loop before the
    /// rest are stopped.
    /// </summary>
    public async Task StopWorksAsync(List<long> workDefinitionIds)
    {
        foreach (var workDefinitionId in workDefinitionIds)
        {
            await _workService.SoftStopWorkAsync(workDefinitionId);
        }
    }

    /// <summary>
    /// Example: work item 42 and an activity Guid give "42-" followed by that Guid's text.
    /// </summary>
    private static string BuildUniqKey(long workItemId, Guid activityId)
    {
        return $"{workItemId}-{activityId}";
    }

    /// <summary>
    /// Turns multisource parameters into task parameters, grouped by source type in this order:
    /// activity results, attachments, workflow parameters, values. Other parameter kinds and source
    /// types are dropped. A repeated name within one group makes ToDictionary throw, while the same
    /// name in two groups appears twice in the list.
    /// </summary>
    private ParamsForSend PrepareWorkParameters(List<ActivityParameter> activityParameters, List<ActivityParameter> workflowParameters, Dictionary<Guid, List<ActivityResult>> results)
    {
        var taskParameters = new List<ComplexTaskParameters>();

        // This is a lazy query, evaluated again by each of the four groupings below.
        var multiSourceParams = activityParameters.Where(x => x is ActivityParameter.MultisourceParameter).Cast<ActivityParameter.MultisourceParameter>();

        // Результаты до запуска
        var activityResults = multiSourceParams
                         .Where(x => x.SourceType == ParameterSourceTypes.ActivityResult)
                         .ToDictionary(
                             k => k.Name,
                             v => results.GetResultDefinition(v.ActivityResult));

        // Вложения заранее
        var attachmentResults = multiSourceParams
                               .Where(x => x.SourceType == ParameterSourceTypes.RpaParameter)
                               .ToDictionary(
                                   k => k.Name,
                                   v => long.Parse(v.Value));

        // Параметры воркфлоу
        var workflowParams = multiSourceParams
                            .Where(x => x.SourceType == ParameterSourceTypes.WorkflowParameter)
                            .ToDictionary(
                                k => k.Name,
                                v => Guid.TryParse(v.Value, out Guid id) ? workflowParameters.GetWorkflowParameter(id) : null);

        // Результаты обработки
        var processingParams = multiSourceParams
                              .Where(x => x.SourceType == ParameterSourceTypes.Value)
                              .ToDictionary(
                                  k => k.Name,
                                  v => v.Value);

        // A missing earlier result gives a null value typed as Text; otherwise the result's own
        // type and value are used.
        taskParameters.AddRange(activityResults.Select(x => new ComplexTaskParameters
        {
            Name = x.Key,
            DataType = x.Value?.Type.ToString() ?? ActivityDataTypes.Text.ToString(),
            Value = x.Value?.Value,
            DelayLoadedDataId = null
        }));

        // Value must hold a long id, since long.Parse throws otherwise; the id goes into
        // DelayLoadedDataId and no inline value is sent.
        taskParameters.AddRange(attachmentResults.Select(x => new ComplexTaskParameters
        {
            Name = x.Key,
            DataType = ActivityDataTypes.Text.ToString(),
            Value = null,
            DelayLoadedDataId = x.Value,
        }));

        // A Value that is not a Guid gives a null value; otherwise GetWorkflowParameter supplies
        // it.
        taskParameters.AddRange(workflowParams.Select(x => new ComplexTaskParameters
        {
            Name = x.Key,
            DataType = ActivityDataTypes.Text.ToString(),
            Value = x.Value,
            DelayLoadedDataId = null
        }));

        // Literal values are sent as Text whatever they contain.
        taskParameters.AddRange(processingParams.Select(x => new ComplexTaskParameters
        {
            Name = x.Key,
            DataType = ActivityDataTypes.Text.ToString(),
            Value = x.Value,
            DelayLoadedDataId = null
        }));

        return new ParamsForSend
        {
            TaskParameters = taskParameters
        };
    }
}
