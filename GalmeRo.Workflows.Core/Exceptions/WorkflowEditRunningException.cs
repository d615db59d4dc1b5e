/*
 * Defines the exception for trying to update a workflow schema while one of its instances is
 * running. It can record the schema id and the instance's current WorkflowStatuses value in the
 * message.
 */
using GalmeRo.Workflows.Contracts.Models;

namespace GalmeRo.Workflows.Core.Exceptions;

/// <summary>
/// The exception which is thrown when an error occur during the workflow schema updating
/// </summary>
[Serializable]
public class WorkflowEditRunningException : Exception
{
    #region Constructors

    public WorkflowEditRunningException()
        : base(_message)
    {
    }
    /// <summary>
    /// This is the only constructor here that puts a full stop after the default text. The status
    /// is added in its enum string form, for example "...is running. Schema ID: 5, Current status:
    /// X".
    /// </summary>
    public WorkflowEditRunningException(long workflowSchemaId, WorkflowStatuses currentStatus)
        : base($"{_message}. Schema ID: {workflowSchemaId}, Current status: {currentStatus}")
    {
    }
    public WorkflowEditRunningException(string message)
        : base(message)
    {
    }
    public WorkflowEditRunningException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    #endregion

    #region Private fields

    private readonly static string _message = "Cannot update workflow schema while workflow instance is running";

    #endregion
}
