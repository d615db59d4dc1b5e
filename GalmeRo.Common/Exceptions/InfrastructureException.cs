/*
 * Exception for infrastructure failures, carrying only a message and an optional inner exception.
 */
using System;

namespace GalmeRo.Common.Exceptions;

[Serializable]
public class InfrastructureException : Exception
{
    #region Constructors

    public InfrastructureException()
    {
    }

    public InfrastructureException(string message) : base(message)
    {
    }

    public InfrastructureException(string message, Exception inner) : base(message, inner)
    {
    }

    #endregion
}
