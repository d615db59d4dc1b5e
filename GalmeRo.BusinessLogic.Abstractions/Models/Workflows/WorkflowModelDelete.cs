using System.ComponentModel.DataAnnotations;

namespace GalmeRo.BusinessLogic.Abstractions.Models.Workflows;

/// <summary>
/// Model that represents Workflow delete screen
/// </summary>
public record WorkflowModelDelete
{
    /// <summary>
    /// Workflow Id
    /// </summary>
    public long Id { get; set; }
    
    /// <summary>
    /// Workflow name
    /// </summary>
    public string Name { get; set; }
}
