/*
 * Statuses grouped as available for cancellation. Each access returns a new array.
 */
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.Constants;

public static class QueueItemStatuses
{
    public static QueueItemStatus[] AvailableForCancellation =>
    [
        QueueItemStatus.New,
        QueueItemStatus.Draft,
        QueueItemStatus.Processing,
        QueueItemStatus.Retried,
    ];
}
