/*
 * Decides when a robot work-status change calls for an email, and sends it.
 * IsErrorNotificationEnabledAsync reads the NotifyAboutRobotErrors setting. IsNotificationNeeded
 * matches a work status against the notification flags chosen for it.
 * SendRobotErrorNotificationAsync builds the message through the template service and passes it to
 * the mail service. _statusMap is static, so every instance shares it.
 */
using Master.Models.Enums;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GalmeRo.BusinessLogic.Services
{
    public class RobotNotificationService : IRobotNotificationService
    {
        /// <summary>
        /// Only the Disconnected, Failed and Stopped work statuses can trigger a notification; any
        /// other status is absent from this map.
        /// </summary>
        private static readonly Dictionary<WorkStatus, NotificationStatus> _statusMap = new Dictionary<WorkStatus, NotificationStatus>
        {
            [WorkStatus.Disconnected] = NotificationStatus.Disconnected,
            [WorkStatus.Failed] = NotificationStatus.Failed,
            [WorkStatus.Stopped] = NotificationStatus.Stopped
        };

        private readonly IMasterDatabaseFactory _databaseFactory;

        private readonly IMasterMailService _mailService;

        private readonly ITemplateService _templateService;

        public RobotNotificationService(IMasterDatabaseFactory databaseFactory, IMasterMailService mailService, ITemplateService templateService)
        {
            _databaseFactory = databaseFactory;
            _mailService = mailService;
            _templateService = templateService;
        }

        public async Task<bool> IsErrorNotificationEnabledAsync(CancellationToken cancellationToken = default)
        {
            var setting = await _databaseFactory.QuerySingleAsync<Setting>(
                settings => settings.FirstOrDefaultAsync(f => f.SettingType == SettingType.NotifyAboutRobotErrors, cancellationToken));

            // A missing setting means disabled, while a stored value that is not a boolean string
            // makes bool.Parse throw.
            return setting != null && bool.Parse(setting.Value);
        }

        public async Task SendRobotErrorNotificationAsync(long workItemId, Agent agent, CancellationToken cancellationToken = default)
        {
            var (subject, body) = await _templateService.ConstructRobotErrorEmailAsync(workItemId, agent, cancellationToken);

            // The recipient is the agent's notification email address.
            var errorMailMessage = new EmailMessage(subject, body, agent.Detailed.NotificationEmail, null);
            await _mailService.SendMailAsync(errorMailMessage, cancellationToken);
        }

        public bool IsNotificationNeeded(NotificationStatus notificationStatus, WorkStatus workStatus)
        {
            if (!_statusMap.TryGetValue(workStatus, out var notificationNeededCode))
                return false;
            // Every bit of the mapped flag must be set. For WorkStatus.Failed, this is true only
            // when notificationStatus includes NotificationStatus.Failed, whatever other flags it
            // also holds.
            return (notificationStatus & notificationNeededCode) == notificationNeededCode;
        }
    }
}
