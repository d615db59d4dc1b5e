/*
 * Exception for image correction failures, which EqualizeHistogram declares. Calling it with no
 * arguments gives an empty message, and the protected constructor supports serialization.
 */
using System;
using System.Runtime.Serialization;

namespace GalmeRo.IDP.Core.Exceptions;

[Serializable]
public class ImageCorrectionException : Exception
{
    public ImageCorrectionException(string message = "") : base(message) {}
    public ImageCorrectionException(string message, Exception innerException) : base(message, innerException) { }
    protected ImageCorrectionException(
        SerializationInfo serializationInfo,
        StreamingContext streamingContext) : base(serializationInfo, streamingContext) { }
}
