/*
 * Exception for a failed workflow schema migration; its constructors either build the message from
 * a fixed base text plus an optional process id or take the caller's message and inner exception.
 */
namespace GalmeRo.Workflows.Migrator;

[Serializable]
public sealed class WorkflowMigrationException : Exception
{
    private const string _message = "An error occurred during the process migration";

    public WorkflowMigrationException() : base(_message)
    {
    }

    public WorkflowMigrationException(long processId) : base($"{_message} Process ID: {processId}")
    {
    }

    public WorkflowMigrationException(Guid processId, Exception innerException) : base($"{_message} Process ID: {processId}", innerException)
    {
    }

    public WorkflowMigrationException(string message) : base(message)
    {
    }

    public WorkflowMigrationException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
