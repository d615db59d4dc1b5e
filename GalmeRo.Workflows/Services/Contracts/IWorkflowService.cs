using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Parameters;

namespace GalmeRo.Workflows.Services.Contracts;

public interface IWorkflowService
{
    /// <summary>
    /// First runs the given workflow definition
    /// Then runs all pending workflow instances of the given workflow definition
    /// </summary>
    /// <param name="workflowSchemaId">Workflow schema id</param>
    /// <param name="startType">Running type (manual, automated or event)</param>
    /// <param name="parameters">Workflow parameters and values</param>
    /// <param name="cancellationToken">Cancellation token</param>
    Task RunWorkflowAsync(long workflowSchemaId, WorkflowStartTypes startType, List<ActivityParameter> parameters, CancellationToken cancellationToken);
    /// <summary>
    /// Stops the workflow by schema id, not by individual instance.
    /// </summary>
    Task StopWorkflowAsync(long schemaId);
    /// <summary>
    /// Takes no arguments, so the activities to register come from the implementation itself.
    /// </summary>
    public void RegisterCustomActivities();
    /// <summary>
    /// Returns nothing, so a validation failure can only be reported by throwing.
    /// </summary>
    public void ValidateWorkflowInputParameters(ActivitySequenceModel activitySequence, List<ActivityParameter> parameters);
}
