namespace GalmeRo.BusinessLogic.Abstractions.Models.Dependencies;

/// <summary>
/// Model providing information about a dependency update
/// </summary>
public record DependencyModelEdit : DependencyModel
{
}
