/*
 * Defines the exception for failures when an activity parameter is deserialized. The message is
 * the default text, the default text followed by the activity's Guid, or text the caller supplies,
 * and an inner exception can be wrapped.
 */
namespace GalmeRo.Workflows.Core.Exceptions;

/// <summary>
/// The exception which is thrown when an error occur during the activity parameter deserialization
/// </summary>
[Serializable]
public class ParameterDeserializationException : Exception
{
    #region Constructors

    public ParameterDeserializationException()
        : base(_message)
    {
    }
    public ParameterDeserializationException(Guid activityId)
        : base($"{_message} Activity ID: {activityId}")
    {
    }
    public ParameterDeserializationException(Guid activityId, Exception innerException)
            : base($"{_message} Activity ID: {activityId}", innerException)
    {
    }
    public ParameterDeserializationException(string message)
        : base(message)
    {
    }
    public ParameterDeserializationException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    #endregion

    #region Private fields

    /// <summary>
    /// Constructors that take an id build their message as this text plus " Activity ID: " and the
    /// Guid. The string-only constructors ignore this text.
    /// </summary>
    private readonly static string _message = "Could not deserialize activity parameter";

    #endregion
}
