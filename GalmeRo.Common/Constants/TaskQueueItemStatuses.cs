using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.Constants;

public static class TaskQueueItemStatuses
{
    public static TaskQueueItemStatus[] CurrentItems =>
    [
        TaskQueueItemStatus.New,
        TaskQueueItemStatus.Processing
    ];
}
