using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.EventHandling.Abstractions.Models;
using GalmeRo.EventHandling.Abstractions.Services;

namespace GalmeRo.EventHandling.Handlers;

/// <summary>
/// Handler for sending emails
/// ActionEntityId is unused (can be 0)
/// HandlerConfiguration contains:
///   - to: string (recipient email address)
///   - subject: string (email subject)
///   - body: string (email body)
///   - isHtml: boolean (optional, default true)
/// </summary>
public class SendEmailHandler : EventHandlerBase
{
    private readonly IServiceProvider _serviceProvider;

    public SendEmailHandler(
        IServiceProvider serviceProvider,
        ILogger<SendEmailHandler> logger) : base(logger)
    {
        _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
    }

    protected override async Task<EventHandlerResult> ExecuteHandlerAsync(
        EventLogModelEdit eventLog,
        EventSubscriptionModelEdit subscription,
        CancellationToken cancellationToken)
    {
        // There is no default recipient; a missing or unconvertible value leaves to null and fails
        // the check below.
        var to = GetConfigValue<string>(subscription.HandlerConfiguration, "to");
        // The subject falls back to "Event Notification" when absent; it is not validated.
        var subject = GetConfigValue<string>(subscription.HandlerConfiguration, "subject", "Event Notification");
        var body = GetConfigValue<string>(subscription.HandlerConfiguration, "body");
        // isHtml is read but not used: the mail provider sends the body as HTML.
        var isHtml = GetConfigValue<bool>(subscription.HandlerConfiguration, "isHtml", true);

        if (string.IsNullOrWhiteSpace(to))
        {
            return EventHandlerResult.FailureResult("'to' email address is required in handler configuration");
        }

        // The recipient is checked before the body, so when both are missing only the recipient
        // error is reported.
        if (string.IsNullOrWhiteSpace(body))
        {
            return EventHandlerResult.FailureResult("Email body is required in handler configuration");
        }

        try
        {
            // Services are resolved from a new scope that lives for this one send.
            using var scope = _serviceProvider.CreateScope();
            var mailService = scope.ServiceProvider.GetRequiredService<IMasterMailService>();

            Logger.LogInformation("Sending email to {To} with subject '{Subject}' for event {EventLogId}", to, subject, eventLog.Id);

            // No sender account is given, so the mail service sends from the default account.
            await mailService.SendMailAsync(new EmailMessage(subject, body, to), cancellationToken);

            return EventHandlerResult.SuccessResult($"Email sent to {to} successfully");
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Failed to send email for event {EventLogId}", eventLog.Id);
            return EventHandlerResult.FailureResult($"Failed to send email: {ex.Message}");
        }
    }
}
