using GalmeRo.Workflows.Contracts.Models;

namespace GalmeRo.Contracts.Models;

/// <summary>
/// The editable fields of a workflow.
/// </summary>
public abstract record WorkflowApiModel
{
    public string Name { get; set; }

    public string Description { get; set; }

    public ActivitySequenceModel ActivitySequence { get; set; }

    public long? AccessGroupId { get; set; }
}
