/*
 * Immutable positional record reporting a workflow instance's status with an optional time.
 */
namespace GalmeRo.Workflows.Contracts.Models.Presentation
{
    public record WorkflowStateChangedArgs(long WorkflowSchemaId, Guid WorkflowInstanceId, WorkflowStatuses Status, DateTime? Time);
}
