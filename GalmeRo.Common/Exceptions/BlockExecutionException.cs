/*
 * Exception for a failure while executing a block. It offers the usual constructors: empty,
 * message, message with an inner cause, and serialization.
 */
using System;
using System.Runtime.Serialization;

namespace GalmeRo.Common.Exceptions;

[Serializable]
public class BlockExecutionException : Exception
{
    #region Constructors

    public BlockExecutionException()
    {
    }

    public BlockExecutionException(string message) : base(message)
    {
    }

    public BlockExecutionException(string message, Exception inner) : base(message, inner)
    {
    }

    protected BlockExecutionException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }

    #endregion
}
