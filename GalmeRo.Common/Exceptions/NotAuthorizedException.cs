/*
 * Sealed exception for a user who lacks permission for an operation on a model.
 */
using System;

namespace GalmeRo.Common.Exceptions;

[Serializable]
public sealed class NotAuthorizedException : Exception
{
    #region Constructors

    public NotAuthorizedException()
    {
    }

    /// <summary>
    /// The argument order differs from the message order: ("u1", "Project", "delete") gives "A user
    /// u1 has no permission to delete the Project".
    /// </summary>
    public NotAuthorizedException(string userId, string efModelName, string operationName)
        : this($"A user {userId} has no permission to {operationName} the {efModelName}")
    {
    }

    public NotAuthorizedException(string message) : base(message)
    {
    }

    public NotAuthorizedException(string message, Exception inner) : base(message, inner)
    {
    }

    #endregion
}
