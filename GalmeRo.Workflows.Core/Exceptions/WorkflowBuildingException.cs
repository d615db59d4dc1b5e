/*
 * Defines the exception raised while a workflow is built from a schema. Unlike most of these
 * exception types, it also accepts a custom message that still gets the schema id added. An inner
 * exception can be wrapped.
 */
namespace GalmeRo.Workflows.Core.Exceptions;

/// <summary>
/// The exception which is thrown when an error occur during the workflow building
/// </summary>
[Serializable]
public class WorkflowBuildingException : Exception
{
    #region Constructors

    public WorkflowBuildingException()
        : base(_message)
    {
    }
    public WorkflowBuildingException(long schemaId)
        : base($"{_message} Schema ID: {schemaId}")
    {
    }
    /// <summary>
    /// The caller's message replaces the default text, but " Schema ID: {schemaId}" is still added.
    /// So (7, "Missing start") gives "Missing start Schema ID: 7".
    /// </summary>
    public WorkflowBuildingException(long schemaId, string message)
        : base($"{message} Schema ID: {schemaId}")
    {
    }
    public WorkflowBuildingException(long schemaId, Exception innerException)
            : base($"{_message} Schema ID: {schemaId}", innerException)
    {
    }
    public WorkflowBuildingException(string message)
        : base(message)
    {
    }
    public WorkflowBuildingException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    #endregion

    #region Private fields

    private readonly static string _message = "An error occurred during the workflow building";

    #endregion
}
