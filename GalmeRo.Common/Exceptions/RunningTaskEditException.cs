/*
 * Exception raised when an edit targets a task that is currently running. It carries only a
 * message and an optional inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace GalmeRo.Common.Exceptions;

[Serializable]
public class RunningTaskEditException : Exception
{
    #region Constructors

    public RunningTaskEditException()
    {
    }

    public RunningTaskEditException(string message) : base(message)
    {
    }

    public RunningTaskEditException(string message, Exception inner) : base(message, inner)
    {
    }

    protected RunningTaskEditException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }

    #endregion
}
