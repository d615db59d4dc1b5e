/*
 * Exception that records the TaskQueueItemId whose task history was not found. Every constructor
 * takes that id and stores it in a get-only property.
 */
using System;
using System.Runtime.Serialization;

namespace GalmeRo.Common.Exceptions;

[Serializable]
public class TaskHistoryNotFoundException : Exception
{
    public TaskHistoryNotFoundException(int TaskQueueItemId)
    {
        // The parameter has the same name as the property, so this. is needed. Without it the
        // parameter would be assigned to itself and the property would stay 0.
        this.TaskQueueItemId = TaskQueueItemId;
    }

    public TaskHistoryNotFoundException(string message, int TaskQueueItemId)
        : base(message)
    {
        this.TaskQueueItemId = TaskQueueItemId;
    }

    public TaskHistoryNotFoundException(string message, Exception inner, int TaskQueueItemId)
        : base(message, inner)
    {
        this.TaskQueueItemId = TaskQueueItemId;
    }

    protected TaskHistoryNotFoundException(
        SerializationInfo info,
        StreamingContext context, int TaskQueueItemId)
        : base(info, context)
    {
        this.TaskQueueItemId = TaskQueueItemId;
    }

    public int TaskQueueItemId { get; }
}
