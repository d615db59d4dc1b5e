/*
 * Defines the exception for failures while a workflow instance runs. The message can name both the
 * numeric schema id and the instance Guid, and an inner exception can be wrapped.
 */
namespace GalmeRo.Workflows.Core.Exceptions;

/// <summary>
/// The exception which is thrown when an error occur during the workflow execution
/// </summary>
[Serializable]
public class WorkflowExecutionException : Exception
{
    #region Constructors

    public WorkflowExecutionException()
        : base(_message)
    {
    }
    /// <summary>
    /// Both ids are added in order, schema then instance. For example (3, g) gives "...workflow
    /// execution Schema ID: 3, Instance ID: " followed by g's string form.
    /// </summary>
    public WorkflowExecutionException(long schemaId, Guid instanceId)
        : base($"{_message} Schema ID: {schemaId}, Instance ID: {instanceId}")
    {
    }
    public WorkflowExecutionException(long schemaId, Guid instanceId, Exception innerException)
            : base($"{_message} Schema ID: {schemaId}, Instance ID: {instanceId}", innerException)
    {
    }
    public WorkflowExecutionException(string message)
        : base(message)
    {
    }
    public WorkflowExecutionException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    #endregion

    #region Private fields

    private readonly static string _message = "An error occurred during the workflow execution";

    #endregion
}
