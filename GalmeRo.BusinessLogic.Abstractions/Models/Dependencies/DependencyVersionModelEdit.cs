namespace GalmeRo.BusinessLogic.Abstractions.Models.Dependencies;

/// <summary>
/// Model used to update details of a dependency version
/// </summary>
public record DependencyVersionModelEdit
    : DependencyVersionModel
{
    /// <summary>
    /// Dependency root to update
    /// </summary>
    public new int DependencyId { get; set; }
}
