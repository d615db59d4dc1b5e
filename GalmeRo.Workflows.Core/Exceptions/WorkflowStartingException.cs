/*
 * Defines the exception raised when a workflow cannot be started. Besides the usual default,
 * schema id and custom message constructors, it can take a list of parameter access results. It
 * builds the message from that list and keeps the list on the instance.
 */
using GalmeRo.Workflows.Core.Models.Validation;

namespace GalmeRo.Workflows.Core.Exceptions;

/// <summary>
/// The exception which is thrown when an error occur during the workflow starting
/// </summary>
[Serializable]
public class WorkflowStartingException : Exception
{
    #region Constructors

    public WorkflowStartingException()
        : base(_message)
    {
    }
    public WorkflowStartingException(long schemaId)
        : base($"{_message} Schema ID: {schemaId}")
    {
    }
    /// <summary>
    /// The custom message comes first and the schema id follows, so (9, "Bad input") gives "Bad
    /// input Schema ID: 9".
    /// </summary>
    public WorkflowStartingException(long schemaId, string message)
        : base($"{message} Schema ID: {schemaId}")
    {
    }
    public WorkflowStartingException(long schemaId, Exception innerException)
            : base($"{_message} Schema ID: {schemaId}", innerException)
    {
    }
    public WorkflowStartingException(string message)
        : base(message)
    {
    }
    public WorkflowStartingException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    /// <summary>
    /// The message is the caller's text, then ": ", then the joined activity and parameter names.
    /// The list is built before the base constructor runs, so a null list throws from Select during
    /// construction.
    /// </summary>
    public WorkflowStartingException(string message, List<ActivityParameterAccessValidationResult> invalidParameters)
        : base(message + ": " + BuildAccessGroupInvalidMessage(invalidParameters))
    {
        // The caller's list is stored by reference, so later changes to that list show here too.
        _invalidParameters = invalidParameters;
    }

    #endregion

    #region Private fields

    private readonly static string _message = "An error occurred during the workflow starting";
    /// <summary>
    /// This starts as an empty list and is replaced only by the constructor that takes invalid
    /// parameters.
    /// </summary>
    private List<ActivityParameterAccessValidationResult> _invalidParameters = [];

    #endregion

    #region Private methods

    /// <summary>
    /// Builds a message based on a list of invalid parameters list
    /// </summary>
    /// <param name="invalidParameters">Invalid parameters list</param>
    /// <returns>Message about invalid parameters</returns>
    private static string BuildAccessGroupInvalidMessage(List<ActivityParameterAccessValidationResult> invalidParameters)
    {
        // Each entry becomes "ActivityName - ParameterName", joined with ", ". For example {A, p1}
        // and {B, p2} give "A - p1, B - p2". A null ActivityName gives " - p1", and an empty list
        // gives "".
        return string.Join(", ", invalidParameters.Select(obj => $"{obj.ActivityName} - {obj.ParameterName}"));
    }

    #endregion
}
