/*
 * Describes a dependent work by its WorkDefinitionId, with optional name, description, access
 * group name, project name and status text.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.RpaParameters;

public record DependentWork
{
    public long WorkDefinitionId { get; set; }
    public string? Name { get; set; }
    public string? Description { get; set; }
    public string? AccessGroupName { get; set; }
    public string? ProjectName { get; set; }
    public string? Status { get; set; }
}
