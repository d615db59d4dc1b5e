/*
 * Pushes a string into a data queue when a subscribed event fires. The queue id comes from the
 * subscription's ActionEntityId, and the payload is either the event's own data or a configured
 * "data" value, chosen by the useEventData setting. Both inputs are checked before any service is
 * resolved. The queue service then comes from a fresh DI scope made for each call. The outcome is
 * always returned as an EventHandlerResult, carrying the queue id and "DataQueue" on success or
 * the exception message on failure.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.Models.DataQueueItems;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.EventHandling.Abstractions.Models;
using GalmeRo.EventHandling.Abstractions.Services;

namespace GalmeRo.EventHandling.Handlers;

/// <summary>
/// Handler for adding data to a queue
/// ActionEntityId is the queue definition id
/// HandlerConfiguration contains:
///   - useEventData: boolean (if true, use event data; otherwise use configured data)
///   - data: string (configured data if not using event data)
/// </summary>
public class AddToQueueHandler : EventHandlerBase
{
    private readonly IServiceProvider _serviceProvider;

    public AddToQueueHandler(
        IServiceProvider serviceProvider,
        ILogger<AddToQueueHandler> logger) : base(logger)
    {
        _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
    }

    protected override async Task<EventHandlerResult> ExecuteHandlerAsync(
        EventLogModelEdit eventLog,
        EventSubscriptionModelEdit subscription,
        CancellationToken cancellationToken)
    {
        // ActionEntityId must parse as a long, so "42" targets queue 42, while null, "" or "abc"
        // fail here.
        if (!long.TryParse(subscription.ActionEntityId, out var dataQueueId))
        {
            return EventHandlerResult.FailureResult("dataQueueId is required in handler configuration");
        }

        // useEventData falls back to true when the key is absent or cannot be converted, so the
        // event payload is used unless the setting is explicitly false.
        var useEventData = GetConfigValue<bool>(subscription.HandlerConfiguration, "useEventData", defaultValue: true);
        // When useEventData is false and "data" is missing, data is null, which the check below
        // rejects.
        var data = useEventData ? eventLog.EventData : GetConfigValue<string>(subscription.HandlerConfiguration, "data");

        // A whitespace-only payload such as "   " is rejected the same way as a missing one.
        if (string.IsNullOrWhiteSpace(data))
        {
            return EventHandlerResult.FailureResult("Data is required (either from eventData or configuration)");
        }

        try
        {
            // The scope is disposed when the try block ends, so scoped services live only for this
            // one push.
            using var scope = _serviceProvider.CreateScope();
            var dataQueuesWorkflowService = scope.ServiceProvider.GetRequiredService<IDataQueuesWorkflowService>();

            Logger.LogInformation("Adding data to queue {DataQueueId} for event {EventLogId}", dataQueueId, eventLog.Id);

            // The item gets the default priority; a missing queue throws and becomes a failure
            // below.
            var queueItem = await dataQueuesWorkflowService.PushElementToQueueAsync(dataQueueId, new DataQueueItemModelNew(data));

            // The queue id and "DataQueue" are reported as the affected entity, and the message
            // also carries the new item's Key.
            return EventHandlerResult.SuccessResult(
                $"Data added to queue {dataQueueId} successfully (item {queueItem.Key})",
                dataQueueId,
                "DataQueue");
        }
        catch (Exception ex)
        {
            // Exceptions end here as a failure result, so they do not reach the base class's
            // catch.
            Logger.LogError(ex, "Failed to add data to queue {DataQueueId} for event {EventLogId}", dataQueueId, eventLog.Id);
            return EventHandlerResult.FailureResult($"Failed to add to queue: {ex.Message}");
        }
    }
}
