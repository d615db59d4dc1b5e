/*
 * Exception raised when an auto-refresh interval falls outside its permitted range. It adds no
 * data of its own beyond the message and an optional inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace GalmeRo.Common.Exceptions;

[Serializable]
public class AutoRefreshIntervalOutOfRangeException : Exception
{
    #region Constructors

    public AutoRefreshIntervalOutOfRangeException()
    {
    }

    public AutoRefreshIntervalOutOfRangeException(string message) : base(message)
    {
    }

    public AutoRefreshIntervalOutOfRangeException(string message, Exception inner) : base(message, inner)
    {
    }

    protected AutoRefreshIntervalOutOfRangeException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }

    #endregion
}
