/*
 * Sends notification emails. The lock notice takes its subject and body from a template and uses
 * the default mail account, while the two general overloads take text from the caller and an
 * account that may be null. Every path ends in SendEmailInternalAsync. It splits a
 * semicolon-separated recipient string and rejects the whole batch if any address is malformed. It
 * then sends one message per recipient through the mail service, stopping at the first failure.
 */
using GalmeRo.BusinessLogic.Abstractions.Services;

using GalmeRo.Common.Models.Entities;

using System.Net.Mail;

using GalmeRo.BusinessLogic.Abstractions.Models;

using Microsoft.Extensions.Logging;

namespace GalmeRo.BusinessLogic.Services;

/// <summary>
/// Service for sending user-related notifications via email.
/// </summary>
public class UserNotificationService : IUserNotificationService
{
    private readonly IMasterMailService _mailService;
    private readonly IMailAccountsService _mailAccountsService;
    private readonly ITemplateService _templateService;
    private readonly ILogger<UserNotificationService> _logger;

    public UserNotificationService(
        IMasterMailService mailService,
        IMailAccountsService mailAccountsService,
        ITemplateService templateService,
        ILogger<UserNotificationService> logger)
    {
        _mailService = mailService;
        _mailAccountsService = mailAccountsService;
        _templateService = templateService;
        _logger = logger;
    }

    public async Task SendUserLockNotificationAsync(string userName, string recipientEmail, string language, CancellationToken cancellationToken = default)
    {
        // Item1 of the template result is used as the subject and Item2 as the body.
        var lockedUserMessage = await _templateService.ConstructLockUserEmailAsync(userName, language);
        var emailSubject = lockedUserMessage.Item1;
        var emailBody = lockedUserMessage.Item2;
        
        // Use the default mail account for system notifications
        var mailAccount = await _mailAccountsService.GetDefaultAsync();
        
        // A missing default account only logs a warning; the null account is still passed on
        // inside each EmailMessage.
        if (mailAccount == null)
        {
            _logger.LogWarning("No default mail account configured; user lock notification will be sent using the mail service fallback.");
        }

        await SendEmailInternalAsync(emailSubject, emailBody, recipientEmail, mailAccount, cancellationToken);
    }

    public async Task SendEmailNotificationAsync(string subject, string body, string recipientEmail, long? mailAccountId = null, CancellationToken cancellationToken = default)
    {
        MailAccountSettings? mailAccount = null;
        // Without an id no account is looked up, so null is passed on, as with the lock notice
        // when no default exists.
        if (mailAccountId.HasValue)
        {
            mailAccount = await _mailAccountsService.GetByIdAsync(mailAccountId.Value);
        }

        await SendEmailInternalAsync(subject, body, recipientEmail, mailAccount, cancellationToken);
    }

    public async Task SendEmailNotificationAsync(string subject, string body, string recipientEmail, MailAccountSettings mailAccount, CancellationToken cancellationToken = default)
    {
        await SendEmailInternalAsync(subject, body, recipientEmail, mailAccount, cancellationToken);
    }

    private async Task SendEmailInternalAsync(string subject, string body, string recipientEmailsString, MailAccountSettings? mailAccount = null, CancellationToken cancellationToken = default)
    {
        try
        {
            // For example, two addresses separated by "; ; " with a trailing ";" give two trimmed
            // entries. An empty or separator-only string gives an empty list, so nothing is sent
            // and no error is raised.
            var recipientEmails = recipientEmailsString.Split(';', StringSplitOptions.RemoveEmptyEntries)
                                                       .Select(email => email.Trim())
                                                       .Where(email => !string.IsNullOrWhiteSpace(email))
                                                       .ToList();

            // All addresses are checked before the first send, so one bad entry stops the whole
            // batch and nobody receives the message.
            if (recipientEmails.Any(email => !IsValidEmail(email)))
            {
                throw new ArgumentException("One or more recipient email addresses are invalid.");
            }

            foreach (var recipientEmail in recipientEmails)
            {
                // Cancellation is checked only between recipients, so a cancel part way through
                // leaves the earlier recipients already sent.
                cancellationToken.ThrowIfCancellationRequested();
                
                try
                {
                    await _mailService.SendMailAsync(new EmailMessage(subject, body, recipientEmail, mailAccount), cancellationToken);
                }
                catch (Exception ex)
                {
                    // A failed send ends the loop, so later recipients get nothing; the error is
                    // logged here and again by the outer handler before it reaches the caller.
                    _logger.LogError(ex, "Failed to send email to {Email}", recipientEmail);
                    throw; // Re-throw to let caller know the operation failed
                }
            }
        }
        catch (Exception ex)
        {
            // This also catches the validation ArgumentException, so every failure is logged at
            // least once before it is rethrown.
            _logger.LogError(ex, "An error occurred while sending emails");
            throw; // Re-throw to let caller know the operation failed
        }
    }

    private static bool IsValidEmail(string email)
    {
        try
        {
            var addr = new MailAddress(email);
            // Comparing Address with the input rejects strings that MailAddress accepts but
            // rewrites, such as a display name followed by an address in angle brackets, so only
            // bare addresses pass.
            return addr.Address == email;
        }
        catch
        {
            // Any parse exception counts as an invalid address instead of escaping the check.
            return false;
        }
    }
}
