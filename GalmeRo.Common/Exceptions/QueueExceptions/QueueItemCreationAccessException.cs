/*
 * Exception for queue item creation access failures. It has the usual constructors, including a
 * protected one for serialization since the type is marked Serializable.
 */
using System;
using System.Runtime.Serialization;

namespace GalmeRo.Common.Exceptions.QueueExceptions;

[Serializable]
public class QueueItemCreationAccessException : Exception
{
    public QueueItemCreationAccessException()
    {
    }
        
    public QueueItemCreationAccessException(string message)
        : base(message)
    {
    }
        
    public QueueItemCreationAccessException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
        
    /// <summary>
    /// Restores state from SerializationInfo by passing it to the Exception constructor.
    /// </summary>
    protected QueueItemCreationAccessException(
        SerializationInfo info,
        StreamingContext context): base(info,context)
    {
    }
}
