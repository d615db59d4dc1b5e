/*
 * Exception type that carries only a message, for queue item status errors.
 */
namespace GalmeRo.BusinessLogic.Services
{
    public class QueueItemStatusException : Exception
    {
        public QueueItemStatusException(string message) : base(message) { }
    }
}
