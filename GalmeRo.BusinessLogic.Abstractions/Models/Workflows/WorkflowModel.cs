/*
 * Describes a workflow by name, description and activity sequence, with an optional access group
 * for IRestrictedEntity and an optional last status.
 */
using GalmeRo.Common.Models.Interfaces;
using GalmeRo.Workflows.Contracts.Models;

namespace GalmeRo.BusinessLogic.Abstractions.Models.Workflows;

public record WorkflowModel : IRestrictedEntity
{
    public string Name { get; set; }
    public string Description { get; set; }
    public ActivitySequenceModel ActivitySequence { get; set; }
    public long? AccessGroupId { get; set; }
    
    public WorkflowStatuses? LastStatus { get; set; }
}
