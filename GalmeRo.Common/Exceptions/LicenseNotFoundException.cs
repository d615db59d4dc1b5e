/*
 * Exception signalling that a required license could not be found. It has the standard empty,
 * message, inner-exception and protected serialization constructors.
 */
using System;
using System.Runtime.Serialization;

namespace GalmeRo.Common.Exceptions;

[Serializable]
public class LicenseNotFoundException : Exception
{
    #region Constructors

    public LicenseNotFoundException()
    {
    }

    public LicenseNotFoundException(string message) : base(message)
    {
    }

    public LicenseNotFoundException(string message, Exception inner) : base(message, inner)
    {
    }

    protected LicenseNotFoundException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }

    #endregion
}
