using GalmeRo.Common.Exceptions;

namespace GalmeRo.BusinessLogic.Exceptions.DataQueueItems;

/// <summary>
/// Raised when a queue item's reference is already used in its queue.
/// </summary>
public class DataQueueItemReferenceIsNotUniqueException : BusinessLogicException
{
    public DataQueueItemReferenceIsNotUniqueException(string message) : base(message)
    {
    }
}
