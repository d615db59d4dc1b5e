namespace GalmeRo.BusinessLogic.Abstractions.Models.Workflows;

/// <summary>
/// Model that represents Workflow Edit screen
/// </summary>
public record WorkflowModelEdit : WorkflowModel
{
    /// <summary>
    /// Workflow Id
    /// </summary>
    public long Id { get; set; }
}
