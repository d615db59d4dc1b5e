/*
 * Sealed exception for a date value in an invalid format.
 */
using System;

namespace GalmeRo.Common.Exceptions;

[Serializable]
public sealed class InvalidDateException : Exception
{
    #region Constructors

    public InvalidDateException()
    {
    }

    /// <summary>
    /// The lone string is a field name, not the message: "Start" yields Invalid date format in
    /// "Start".
    /// </summary>
    public InvalidDateException(string fieldName)
        : base("Invalid date format in \"" + fieldName + "\".")
    {
    }

    public InvalidDateException(string message, Exception inner) : base(message, inner)
    {
    }

    #endregion
}
