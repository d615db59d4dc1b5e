namespace GalmeRo.BusinessLogic.Abstractions.Models.Dependencies;

/// <summary>
/// Dependency version model used to add a new dependency version
/// </summary>
public record DependencyVersionModelNew
    : DependencyVersionModel
{
    /// <summary>
    /// File stream
    /// </summary>
    public Stream? FileStream { get; set; }
}
