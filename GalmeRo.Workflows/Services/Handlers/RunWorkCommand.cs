/*
 * Holds the ids and parameter lists that WorkActivityService.RunWorkAsync uses to launch one
 * workflow activity job and match its finish event.
 */
using GalmeRo.Workflows.Contracts.Models.Parameters;

namespace GalmeRo.Workflows.Services.Handlers;

public sealed class RunWorkCommand
{
    public long WorkDefinitionId { get; set; }
    public long WorkflowSchemaId { get; set; }
    public Guid WorkflowInstanceId { get; set; }
    public Guid ActivityId { get; set; }
    public List<ActivityParameter> ActivityParameters { get; set; } = [];
    public List<ActivityParameter> WorkflowParameters { get; set; } = [];
}
