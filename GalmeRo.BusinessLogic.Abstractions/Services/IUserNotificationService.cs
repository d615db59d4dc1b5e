/*
 * Sends email notifications: a user-lock notice in a language, or a given subject and body, with
 * the mail account chosen by id or by settings.
 */
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IUserNotificationService
    {
        Task SendUserLockNotificationAsync(string userName, string recipientEmail, string language, CancellationToken cancellationToken = default);
        /// <summary>
        /// This overload takes an optional mail account id that defaults to null. The next overload
        /// passes MailAccountSettings directly.
        /// </summary>
        Task SendEmailNotificationAsync(string subject, string body, string recipientEmail, long? mailAccountId = null, CancellationToken cancellationToken = default);
        Task SendEmailNotificationAsync(string subject, string body, string recipientEmail, MailAccountSettings mailAccount, CancellationToken cancellationToken = default);
    }
}
