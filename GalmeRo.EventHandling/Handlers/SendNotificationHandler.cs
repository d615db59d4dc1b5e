using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.EventHandling.Abstractions.Models;
using GalmeRo.EventHandling.Abstractions.Services;

namespace GalmeRo.EventHandling.Handlers;

/// <summary>
/// Handler for sending notifications to users (an e-mail to the target user's address)
/// ActionEntityId is unused (can be 0)
/// HandlerConfiguration contains:
///   - title: string (notification title)
///   - message: string (notification message)
///   - userId: string (target user id)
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
        // Message and target user are required; title and severity fall back to defaults when
        // absent or unconvertible.
        var title = GetConfigValue<string>(subscription.HandlerConfiguration, "title", "Event Notification");
        var message = GetConfigValue<string>(subscription.HandlerConfiguration, "message");
        // User ids are strings; severity is read but not used.
        var userId = GetConfigValue<string>(subscription.HandlerConfiguration, "userId");
        var severity = GetConfigValue<string>(subscription.HandlerConfiguration, "severity", "Info");

        if (string.IsNullOrWhiteSpace(message))
        {
            return EventHandlerResult.FailureResult("Message is required in handler configuration");
        }

        if (string.IsNullOrWhiteSpace(userId))
        {
            return EventHandlerResult.FailureResult("userId is required in handler configuration");
        }

        try
        {
            using var scope = _serviceProvider.CreateScope();
            var userReadService = scope.ServiceProvider.GetRequiredService<IUserReadService>();
            var userNotificationService = scope.ServiceProvider.GetRequiredService<IUserNotificationService>();

            var user = await userReadService.FindByIdAsync(userId);
            if (string.IsNullOrWhiteSpace(user?.Email))
            {
                return EventHandlerResult.FailureResult($"User {userId} is not found or has no e-mail address");
            }

            Logger.LogInformation(
                "Sending notification '{Title}' for event {EventLogId}",
                title, eventLog.Id);

            // The title becomes the subject; the mail account is chosen by the notification service.
            await userNotificationService.SendEmailNotificationAsync(title, message, user.Email, cancellationToken: cancellationToken);

            return EventHandlerResult.SuccessResult($"Notification '{title}' sent successfully");
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Failed to send notification for event {EventLogId}", eventLog.Id);
            return EventHandlerResult.FailureResult($"Failed to send notification: {ex.Message}");
        }
    }
}
