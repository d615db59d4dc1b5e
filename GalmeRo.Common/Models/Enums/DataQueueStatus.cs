namespace GalmeRo.Common.Models.Enums;

/// <summary>
/// Status reported in DataQueueStateChangedMessage; event subscriptions store it as a number.
/// </summary>
public enum DataQueueStatus
{
    None,
    Added,
    InProgress,
    Completed,
    Failed,
    Canceled,
    Deleted,
    Expired
}
