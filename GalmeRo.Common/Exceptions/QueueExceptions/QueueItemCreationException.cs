/*
 * Exception for queue item creation failures. It offers the usual empty, message, and
 * message-with-inner constructors, plus a protected serialization constructor.
 */
using System;
using System.Runtime.Serialization;

namespace GalmeRo.Common.Exceptions.QueueExceptions;

[Serializable]
public class QueueItemCreationException : Exception
{
    public QueueItemCreationException()
    {
    }
        
    public QueueItemCreationException(string message)
        : base(message)
    {
    }
        
    public QueueItemCreationException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
        
    /// <summary>
    /// Rebuilds the exception from SerializationInfo through the Exception constructor.
    /// </summary>
    protected QueueItemCreationException(
        SerializationInfo info,
        StreamingContext context): base(info,context)
    {
    }
}
