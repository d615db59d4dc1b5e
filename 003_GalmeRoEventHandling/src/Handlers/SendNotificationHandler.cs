using Microsoft.Extensions.Logging;
using GalmeRo.EventHandling.Abstractions.Models;
using GalmeRo.EventHandling.Abstractions.Services;

namespace GalmeRo.EventHandling.Handlers;

/// <summary>
/// Handler for sending notifications to users
/// ActionEntityId is unused (can be 0)
/// HandlerConfiguration contains:
///   - title: string (notification title)
///   - message: string (notification message)
///   - userId: long (target user id, optional)
///   - severity: string (optional, default Info)
/// </summary>
public class SendNotificationHandler : EventHandlerBase
{
    private readonly IServiceProvider _serviceProvider;

    public SendNotificationHandler(
        IServiceProvider serviceProvider,
        ILogger<SendNotificationHandler> logger) : base(logger)
    {
        _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
    }

    protected override async Task<EventHandlerResult> ExecuteHandlerAsync(
        EventLogModelEdit eventLog,
        EventSubscriptionModelEdit subscription,
        CancellationToken cancellationToken)
    {
        // Only message is required; title and severity fall back to defaults when absent or
        // unconvertible.
        var title = GetConfigValue<string>(subscription.HandlerConfiguration, "title", "Event Notification");
        var message = GetConfigValue<string>(subscription.HandlerConfiguration, "message");
        // userId 0 means no target user was configured; userId and severity are read but not used
        // yet.
        var userId = GetConfigValue<long>(subscription.HandlerConfiguration, "userId", 0);
        var severity = GetConfigValue<string>(subscription.HandlerConfiguration, "severity", "Info");

        if (string.IsNullOrWhiteSpace(message))
        {
            return EventHandlerResult.FailureResult("Message is required in handler configuration");
        }

        try
        {
            Logger.LogInformation(
                "Sending notification '{Title}' for event {EventLogId}",
                title, eventLog.Id);

            // No notification is delivered yet; success is reported regardless.
            await Task.CompletedTask; // Simulated async operation

            return EventHandlerResult.SuccessResult($"Notification '{title}' sent successfully (NOT IMPLEMENTED YET)");
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Failed to send notification for event {EventLogId}", eventLog.Id);
            return EventHandlerResult.FailureResult($"Failed to send notification: {ex.Message}");
        }
    }
}
