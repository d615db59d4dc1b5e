/*
 * Defines the exception for a workflow schema that cannot be deserialized. Schema identifiers are
 * long values, not Guids, and are added to the default message. The string-only constructors pass
 * the caller's message through unchanged.
 */
namespace GalmeRo.Workflows.Core.Exceptions;

/// <summary>
/// The exception which is thrown when an error occur during the workflow deserialization
/// </summary>
[Serializable]
public class SchemaDeserializationException : Exception
{
    #region Constructors

    public SchemaDeserializationException()
        : base(_message)
    {
    }
    public SchemaDeserializationException(long workflowSchemaId)
        : base($"{_message} Schema ID: {workflowSchemaId}")
    {
    }
    public SchemaDeserializationException(long workflowSchemaId, Exception innerException)
            : base($"{_message} Schema ID: {workflowSchemaId}", innerException)
    {
    }
    public SchemaDeserializationException(string message)
        : base(message)
    {
    }
    public SchemaDeserializationException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    #endregion

    #region Private fields

    /// <summary>
    /// The numeric constructors produce this text plus " Schema ID: " and the number, for example
    /// "...workflow schema Schema ID: 42".
    /// </summary>
    private readonly static string _message = "Could not deserialize the workflow schema";

    #endregion
}
