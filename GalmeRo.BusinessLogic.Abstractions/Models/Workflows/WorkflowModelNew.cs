using System.ComponentModel.DataAnnotations;

namespace GalmeRo.BusinessLogic.Abstractions.Models.Workflows;

/// <summary>
/// Model that represents New Workflow Screen
/// </summary>
public record WorkflowModelNew : WorkflowModel
{
}
