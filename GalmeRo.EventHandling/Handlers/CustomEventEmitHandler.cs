using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using GalmeRo.EventHandling.Abstractions.Models;
using GalmeRo.EventHandling.Abstractions.Services;

namespace GalmeRo.EventHandling.Handlers;

/// <summary>
/// Handler for emitting custom events
/// HandlerConfiguration contains:
///   - customEventTypeId: long (the custom event type id)
///   - useSourceEventData: boolean (whether to use data from source event)
///   - eventData: string (configured event data if not using source event data)
///   - metadata: object (optional metadata for the custom event)
/// The metadata always receives sourceEventId (reference to the source event) and chainedEvent.
/// </summary>
public class CustomEventEmitHandler : EventHandlerBase
{
    private readonly IServiceProvider _serviceProvider;

    public CustomEventEmitHandler(
        IServiceProvider serviceProvider,
        ILogger<CustomEventEmitHandler> logger) : base(logger)
    {
        _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
    }

    protected override async Task<EventHandlerResult> ExecuteHandlerAsync(
        EventLogModelEdit eventLog,
        EventSubscriptionModelEdit subscription,
        CancellationToken cancellationToken)
    {
        // A missing or unconvertible key yields 0, which the check below treats the same as a
        // negative id.
        var customEventTypeId = GetConfigValue<long>(subscription.HandlerConfiguration, "customEventTypeId");

        if (customEventTypeId <= 0)
        {
            return EventHandlerResult.FailureResult("CustomEventTypeId is required in handler configuration");
        }

        // Unlike the queue handler, this defaults to false, so configured eventData is used unless
        // source data is requested explicitly.
        var useSourceEventData = GetConfigValue<bool>(subscription.HandlerConfiguration, "useSourceEventData", defaultValue: false);
        var eventData = useSourceEventData
            ? eventLog.EventData
            : GetConfigValue<string>(subscription.HandlerConfiguration, "eventData");

        if (string.IsNullOrWhiteSpace(eventData))
        {
            return EventHandlerResult.FailureResult("EventData is required (either from source or configuration)");
        }

        // Get optional metadata and add source event reference
        Dictionary<string, object>? metadata = null;

        // Metadata may arrive as a JsonElement from deserialized configuration or as an
        // already-built dictionary; any other type is ignored and replaced by an empty dictionary.
        if (subscription.HandlerConfiguration.TryGetValue("metadata", out var metadataObj))
        {
            if (metadataObj is System.Text.Json.JsonElement jsonElement)
            {
                // Values from this path are JsonElements, not CLR primitives, because the target
                // type is object.
                metadata = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, object>>(jsonElement.GetRawText());
            }
            else if (metadataObj is Dictionary<string, object> dict)
            {
                // This is the same dictionary instance held in the subscription configuration, so
                // the two keys added below are written into that configuration too.
                metadata = dict;
            }
        }

        // Always create metadata if it doesn't exist
        if (metadata == null)
        {
            metadata = new Dictionary<string, object>();
        }
        // Add source event reference
        metadata["sourceEventId"] = eventLog.Id;
        metadata["chainedEvent"] = true;

        try
        {
            // The bus is resolved from a fresh scope so scoped dependencies live only for this one
            // publish.
            using var scope = _serviceProvider.CreateScope();
            var eventBus = scope.ServiceProvider.GetRequiredService<IEventBus>();

            Logger.LogInformation(
                "Emitting custom event {CustomEventTypeId} triggered by event {EventLogId}",
                customEventTypeId, eventLog.Id);

            // Publish the custom event
            await eventBus.PublishCustomEventAsync(
                customEventTypeId,
                eventData,
                metadata,
                cancellationToken);

            return EventHandlerResult.SuccessResult(
                $"Custom event {customEventTypeId} emitted successfully",
                customEventTypeId,
                "CustomEventType");
        }
        catch (Exception ex)
        {
            Logger.LogError(
                ex, "Failed to emit custom event {CustomEventTypeId} for event {EventLogId}",
                customEventTypeId, eventLog.Id);
            // Failures are returned as results rather than thrown, so a failed emit does not stop
            // the caller.
            return EventHandlerResult.FailureResult($"Failed to emit custom event: {ex.Message}");
        }
    }
}
