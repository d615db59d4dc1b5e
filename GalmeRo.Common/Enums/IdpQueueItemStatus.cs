namespace GalmeRo.Common.Enums;

/// <summary>
/// A new item is Added; a processor moves it to Started and then to Processed, or to StartingError
/// when it fails. Setting Finished stamps the finish date.
/// </summary>
public enum IdpQueueItemStatus
{
    Added,
    Started,
    Processed,
    Finished,
    StartingError
}
