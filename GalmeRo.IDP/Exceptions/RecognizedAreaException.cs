/*
 * Exception that carries a message and, optionally, the inner exception behind it; the protected
 * constructor rebuilds an instance from serialized data.
 */
using System.Runtime.Serialization;

namespace GalmeRo.IDP.Exceptions;

[Serializable]
public class RecognizedAreaException : Exception
{
    public RecognizedAreaException(string message)
        : base(message)
    {
    }

    public RecognizedAreaException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    protected RecognizedAreaException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
}
