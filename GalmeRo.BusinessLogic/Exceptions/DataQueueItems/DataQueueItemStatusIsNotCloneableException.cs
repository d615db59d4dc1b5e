using GalmeRo.Common.Exceptions;

namespace GalmeRo.BusinessLogic.Exceptions.DataQueueItems;

/// <summary>
/// Raised when a queue item in its current status cannot be cloned.
/// </summary>
public class DataQueueItemStatusIsNotCloneableException : BusinessLogicException
{
    public DataQueueItemStatusIsNotCloneableException(string message) : base(message)
    {
    }
}
