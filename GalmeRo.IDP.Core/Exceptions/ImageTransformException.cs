/*
 * Exception for image transform failures, which ConvertRGBToGray and Binarize declare. Calling it
 * with no arguments gives an empty message, and the protected constructor supports serialization.
 */
using System;
using System.Runtime.Serialization;

namespace GalmeRo.IDP.Core.Exceptions;

[Serializable]
public class ImageTransformException : Exception
{
    public ImageTransformException(string message = "") : base(message) {}
    public ImageTransformException(string message, Exception innerException) : base(message, innerException) { }
    protected ImageTransformException(
        SerializationInfo serializationInfo,
        StreamingContext streamingContext) : base(serializationInfo, streamingContext) { }
}
