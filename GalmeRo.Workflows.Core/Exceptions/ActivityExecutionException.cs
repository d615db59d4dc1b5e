/*
 * Defines the exception for failures while an activity runs. Its constructors use a fixed default
 * text, add the activity's Guid to that text, or take the caller's own message, and some also wrap
 * an inner exception.
 */
namespace GalmeRo.Workflows.Core.Exceptions;

/// <summary>
/// The exception which is thrown when an error occur during the activity execution
/// </summary>
[Serializable]
public class ActivityExecutionException : Exception
{
    #region Constructors

    public ActivityExecutionException()
        : base(_message)
    {
    }
    public ActivityExecutionException(Guid activityId)
        : base($"{_message} Activity ID: {activityId}")
    {
    }
    public ActivityExecutionException(Guid activityId, string message)
        : base(message)
    {
    }
    public ActivityExecutionException(Guid activityId, Exception innerException)
            : base($"{_message} Activity ID: {activityId}", innerException)
    {
    }
    public ActivityExecutionException(string message)
        : base(message)
    {
    }
    public ActivityExecutionException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    #endregion

    #region Private fields

    /// <summary>
    /// This is the shared default text. Constructors that take a Guid add " Activity ID: " and the
    /// Guid straight after it, with no full stop in between.
    /// </summary>
    private readonly static string _message = "An error occurred during the activity execution";

    #endregion
}
