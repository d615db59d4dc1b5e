/*
 * Sealed exception for a user who is not linked to an access group.
 */
using System;

namespace GalmeRo.Common.Exceptions;

[Serializable]
public sealed class InvalidAccessGroupException : Exception
{
    #region Constructors

    public InvalidAccessGroupException()
    {
    }

    /// <summary>
    /// For user "u1" and group 5, the message reads "User u1 is not associated with the access
    /// group Id: 5".
    /// </summary>
    public InvalidAccessGroupException(string userId, long accessGroupId)
        : this($"User {userId} is not associated with the access group Id: {accessGroupId}")
    {
    }

    public InvalidAccessGroupException(string message) : base(message)
    {
    }

    public InvalidAccessGroupException(string message, Exception inner) : base(message, inner)
    {
    }

    #endregion
}
