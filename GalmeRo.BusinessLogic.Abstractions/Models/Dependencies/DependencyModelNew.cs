namespace GalmeRo.BusinessLogic.Abstractions.Models.Dependencies;

/// <summary>
/// Model used to add a new dependency
/// </summary>
public record DependencyModelNew
    : DependencyModel
{
    /// <summary>
    /// Dependency version to add
    /// </summary>
    public DependencyVersionModelNew? Version { get; set; }
}
