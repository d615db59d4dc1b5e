/*
 * Waits for an element to appear in a data queue, claims it, and returns its fields as workflow
 * results. HandleAsync reads the configured parameters and loads the queue, then hands off to a
 * polling loop that tries to take an item every 30 seconds. Each attempt runs under a named lock
 * keyed by the queue id. When an item is found, its status becomes Processing or Processed, its
 * timing and SLA fields are set, and the change is saved and announced. Cancellation before an
 * item arrives yields an empty result list.
 */
using System.Text.Json;
using GalmeRo.BusinessLogic.Abstractions.Models.DataQueueItems;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.EventHandling.Abstractions.Services;
using GalmeRo.Infrastructure.MasterLockLib.Interfaces;
using GalmeRo.Workflows.Contracts.Extensions;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Activitites;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Core.Exceptions;
using Microsoft.Extensions.Logging;
using Master.Common;

namespace GalmeRo.Workflows.Activities;

public sealed class GetQueueElementActivity
    : ActivityImplementation, IActivityImplementation
{
    /// <summary>
    /// Pause between empty polls: 30 s becomes a 30000 ms Task.Delay.
    /// </summary>
    private const int ITEM_REQUEST_PERIOD_SEC = 30;

    private readonly IDataQueuesWorkflowService _queueService;
    private readonly IMasterLockProvider _masterLockProvider;
    private readonly IDateTimeProvider _dateTimeProvider;

    public GetQueueElementActivity(
        IDataQueuesWorkflowService queueService,
        IMasterLockProvider masterLockProvider,
        IDateTimeProvider dateTimeProvider)
    {
        _queueService = queueService;
        _masterLockProvider = masterLockProvider;
        _dateTimeProvider = dateTimeProvider;
    }

    ActivityBehaviors IActivityImplementation.Behavior => ActivityBehaviors.Regular;

   /// <summary>
   /// Parameter names here must match the strings GetQueueElementParameters looks up, and result
   /// names must match the list HandleAsync builds.
   /// </summary>
   public override ActivityInterface ActivityInterface => new()
   {
       Parameters =
       [
           new ActivityParameter.SelectorParameter<SelectorData.LongData>("QueueId",IsRequired:true,SourceType:ParameterSourceTypes.DataQueue, AllowClear: false) { DisplayOnBlock = true, DisplayNameAsIs = false },
           new ActivityParameter.SelectorParameter<SelectorData.QueueItemStatusData>("QueueElementStatusAfterReceiving", IsRequired:true, SourceType:ParameterSourceTypes.DataQueueItemStatus, AllowClear: false) { DisplayNameAsIs = false },
           new ActivityParameter.PlainTextParameter("Reference", IsRequired:false) { DisplayNameAsIs = false },
           new ActivityParameter.SelectorParameter<SelectorData.QueueItemPriorityData>("Priority",IsRequired:false, SourceType:ParameterSourceTypes.DataQueueItemPriority, true) { DisplayOnBlock = true, DisplayNameAsIs = false },
           new ActivityParameter.PlainTextParameter("Comment", IsRequired: false),
       ],
       Results =
       [
            new ActivityResult("ItemID", ActivityDataTypes.Number),
            new ActivityResult("Value", ActivityDataTypes.Text),
            new ActivityResult("InputData", ActivityDataTypes.Text),
            new ActivityResult("OutputData", ActivityDataTypes.Text),
            new ActivityResult("Table", ActivityDataTypes.Text)
       ]
   };

    public override BlockInterface BlockInterface => DefaultBlockInterface with
    {
        HasErrorPath = false,
        PortComposition = Contracts.Models.Enums.PortCompositions.Regular
    };

    public override async Task<List<ActivityResult>> HandleAsync(
        List<ActivityParameter> parameters,
        Dictionary<Guid, List<ActivityResult>> results,
        CancellationToken cancellationToken)
    {
        var input = new GetQueueElementParameters(parameters);

        // DataQueueId falls back to 0 when the selector has no value, so an empty selection is
        // looked up as queue 0 and normally ends in the exception below.
        var queue = await _queueService.GetQueueByIdAsync(input.DataQueueId);
        if (queue == null)
            throw new ActivityExecutionException($"Data queue \"{input.DataQueueId}\" not found");

        var queueItemData = await RunQueueItemMonitorAsync(queue, input, cancellationToken);

        // A null item only comes from cancellation, so the workflow gets no results rather than
        // empty values.
        return queueItemData == null
            ? new List<ActivityResult>()
            : new List<ActivityResult>(5)
            {
                new("ItemID", ActivityDataTypes.Number, queueItemData.ItemID.ToString()),
                new("Value", ActivityDataTypes.Text, queueItemData.Value),
                new("InputData", ActivityDataTypes.Text, queueItemData.InputData),
                new("OutputData", ActivityDataTypes.Text, queueItemData.OutputData),
                new("Table", ActivityDataTypes.Text, queueItemData.Table)
            };
    }

    private async Task<GetQueueElementResult?> RunQueueItemMonitorAsync(DataQueue queue,GetQueueElementParameters parameters, CancellationToken cancellationToken)
    {
        // The async lambda runs the polling loop and the continuation maps its outcome. A fault is
        // rethrown as the task's AggregateException. Cancellation during Task.Delay marks the task
        // Canceled, which becomes null instead of an exception.
        return await Task.Run(async () =>
        {
            GetQueueElementResult? itemData = null;
            // Ends when an item is claimed or cancellation is requested. If the token is set
            // between attempts, the loop exits with itemData still null.
            while (itemData == null&&!cancellationToken.IsCancellationRequested)
            {
                itemData = await TryGetQueueItemData(queue, parameters.QueueElementStatusAfterReceiving,
                    parameters.Reference, (int?)parameters.Priority, parameters.Comment);

                // Delays only after an empty attempt, so a found item returns at once without
                // waiting.
                if (itemData == null)
                    await Task.Delay((int)TimeSpan.FromSeconds(ITEM_REQUEST_PERIOD_SEC).TotalMilliseconds, cancellationToken);
            }

            return itemData;
        }
            ).ContinueWith(t =>
        {
            if (t.IsFaulted)
                throw t.Exception;

            if (t.IsCanceled)
                return null;

            return t.Result;
        }).ConfigureAwait(false);
    }

    private async Task<GetQueueElementResult?> TryGetQueueItemData(DataQueue queue,
        QueueItemStatus statusAfterReceiving, string reference, int? priority, string comment)
    {
        GetQueueElementResult? result = null;
        // The lock name embeds the queue id, e.g. queue 7 gives "DataQueue7". The lock is held
        // across fetch, update and notification, so the status change is saved before another
        // holder of the same lock can fetch from that queue.
        var processLock = _masterLockProvider.CreateLock($"DataQueue{queue.Id}");
        using (processLock.Lock())
        {
            var queueItem = await _queueService.GetQueueItemAsync(queue,
                new DataQueueItemParameters(reference, priority, comment));
            if (queueItem != null)
            {
                // Any status other than Processing is treated as completion and stored as
                // Processed.
                if (statusAfterReceiving == QueueItemStatus.Processing)
                {
                    queueItem.ProcessStartTime = _dateTimeProvider.Now;
                    queueItem.Status = QueueItemStatus.Processing;
                }

                else
                {
                    queueItem.ProcessEndTime = _dateTimeProvider.Now;
                    queueItem.Status = QueueItemStatus.Processed;
                    // Seconds since the item was created. For example, created 10:00:00 and taken
                    // at 10:02:30 gives 150, which exceeds an SlaTotal of 120 and sets
                    // SlaTotalFailed. An SlaTotal of 0 or less disables the check.
                    queueItem.DurationTotal = (_dateTimeProvider.Now - queueItem.CreationTime).TotalSeconds;
                    if (queueItem.SlaTotal > 0 && queueItem.DurationTotal > queueItem.SlaTotal)
                        queueItem.SlaTotalFailed = true;
                }

                // Saving comes before notifying, so listeners are told about a status that has
                // already been stored.
                await _queueService.UpdateQueueItem(queueItem);
                await _queueService.NotifyQueueItemChanged(queueItem.Id, queueItem.DataQueueId, queueItem.Status);
                result = new GetQueueElementResult
                {
                    ItemID = queueItem.Id,
                    Value = queueItem.Data,
                    InputData = queueItem.InputData,
                    OutputData = queueItem.OutputData,
                    Table = queueItem.Table
                };
            }
        }
        return result;
    }

    /// <summary>
    /// Reads parameters on demand, and each property access searches the list again. Required
    /// lookups are used for QueueId and status, optional ones for the rest, which yield null when
    /// absent.
    /// </summary>
    private sealed class GetQueueElementParameters
    {
        private readonly List<ActivityParameter> _parameters;

        public GetQueueElementParameters(List<ActivityParameter> parameters)
        {
            _parameters = parameters;
        }

        public long DataQueueId => _parameters.GetRequiredParameter<ActivityParameter.SelectorParameter<SelectorData.LongData>>("QueueId").Value?.Value ?? 0;
        /// <summary>
        /// The status selector is required, so its Value is dereferenced without a null check.
        /// </summary>
        public QueueItemStatus QueueElementStatusAfterReceiving => _parameters.GetRequiredParameter<ActivityParameter.SelectorParameter<SelectorData.QueueItemStatusData>>("QueueElementStatusAfterReceiving").Value.Status;
        public string? Reference => _parameters.GetParameter<ActivityParameter.PlainTextParameter>("Reference")?.Value;
        public QueueItemPriority? Priority => _parameters.GetParameter<ActivityParameter.SelectorParameter<SelectorData.QueueItemPriorityData>>("Priority")?.Value?.Priority;

        public string? Comment => _parameters.GetParameter<ActivityParameter.PlainTextParameter>("Comment")?.Value;
    }

    /// <summary>
    /// Carries the claimed item's fields from the locked section back to HandleAsync, which turns
    /// them into the five text and number results.
    /// </summary>
    private record GetQueueElementResult
    {
        public long ItemID { get; set; }
        public string Value { get; set; }
        public string InputData { get; set; }
        public string OutputData { get; set; }
        public string Table { get; set; }
    }
}
