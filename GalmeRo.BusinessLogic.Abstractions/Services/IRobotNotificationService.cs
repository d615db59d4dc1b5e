using GalmeRo.Common.Attributes;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using Master.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

/// <summary>
/// Service responsible for sending robot related notifications.
/// Implementation decides who is the recipient based on configured settings.
/// </summary>
[MasterService]
public interface IRobotNotificationService
{
    /// <summary>
    /// Checks whether the robot error notification is enabled by checking whether any error notification parameter exists and is not empty.
    /// </summary>
    /// <returns>True if any of recipient parameters exists, but none is empty; otherwise, false.</returns>
    Task<bool> IsErrorNotificationEnabledAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Sends the robot error notification when the work item reaches terminal error status.
    /// </summary>
    /// <param name="workItemId">Work item identifier.</param>
    /// <param name="agent">Agent (robot) that processed the work item.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    Task SendRobotErrorNotificationAsync(long workItemId, Agent agent, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// Determines whether a notification is needed based on the notification status and current work status enum.
    /// </summary>
    bool IsNotificationNeeded(NotificationStatus notificationStatus, WorkStatus workStatus);
}
