/*
 * Gives every subscription handler a common frame. HandleAsync logs the start, calls the
 * subclass's ExecuteHandlerAsync, and then logs either success or a warning with the result's
 * ErrorMessage. Any exception that escapes is turned into a failure result, so callers get a
 * result back instead of an exception. GetConfigValue reads typed settings from
 * HandlerConfiguration, whose values may be JsonElements or plain objects.
 */
using Microsoft.Extensions.Logging;
using GalmeRo.EventHandling.Abstractions.Models;
using GalmeRo.EventHandling.Abstractions.Services;

namespace GalmeRo.EventHandling.Handlers;

public abstract class EventHandlerBase : IEventHandler
{
    /// <summary>
    /// Subclasses log through this same logger.
    /// </summary>
    protected readonly ILogger Logger;

    protected EventHandlerBase(ILogger logger)
    {
        Logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public async Task<EventHandlerResult> HandleAsync(
        EventLogModelEdit eventLog,
        EventSubscriptionModelEdit subscription,
        CancellationToken cancellationToken = default)
    {
        try
        {
            Logger.LogInformation(
                "Executing handler {HandlerType} for subscription {SubscriptionId} on event {EventLogId}",
                subscription.HandlerType, subscription.Id, eventLog.Id);

            // A failure result that the subclass returns is not an exception, so it goes to the
            // warning branch below.
            var result = await ExecuteHandlerAsync(eventLog, subscription, cancellationToken);

            if (result.Success)
            {
                Logger.LogInformation(
                    "Handler {HandlerType} successfully executed for event {EventLogId}",
                    subscription.HandlerType, eventLog.Id);
            }
            else
            {
                Logger.LogWarning(
                    "Handler {HandlerType} failed for event {EventLogId}: {ErrorMessage}",
                    subscription.HandlerType, eventLog.Id, result.ErrorMessage);
            }

            return result;
        }
        catch (Exception ex)
        {
            // This also catches OperationCanceledException, so a cancelled handler comes back as
            // an "Unexpected error" failure.
            Logger.LogError(ex, "Unexpected error executing handler {HandlerType} for event {EventLogId}", subscription.HandlerType, eventLog.Id);
            return EventHandlerResult.FailureResult($"Unexpected error: {ex.Message}");
        }
    }

    protected abstract Task<EventHandlerResult> ExecuteHandlerAsync(
        EventLogModelEdit eventLog,
        EventSubscriptionModelEdit subscription,
        CancellationToken cancellationToken);

    /// <summary>
    /// Never throws on a bad value. A missing key or a failed conversion both yield defaultValue,
    /// so each caller must check for a null or default value itself.
    /// </summary>
    protected T? GetConfigValue<T>(Dictionary<string, object> config, string key, T? defaultValue = default)
    {
        if (!config.TryGetValue(key, out var value))
            return defaultValue;

        try
        {
            // A JsonElement is read from its raw JSON text, so JSON true becomes a bool, while the
            // JSON string "true" fails for bool and falls to the default.
            if (value is System.Text.Json.JsonElement jsonElement)
            {
                return System.Text.Json.JsonSerializer.Deserialize<T>(jsonElement.GetRawText());
            }

            // Other values use Convert.ChangeType, so the string "5" requested as long gives 5.
            return (T)Convert.ChangeType(value, typeof(T));
        }
        catch (Exception ex)
        {
            // Only conversion failures are logged here; a missing key returns silently above.
            Logger.LogWarning(ex, "Failed to convert config value for key {Key}, using default", key);
            return defaultValue;
        }
    }
}
