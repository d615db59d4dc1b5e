namespace GalmeRo.BusinessLogic.Abstractions.Models.Dependencies;

/// <summary>
/// Model providing information about a dependency version
/// </summary>
public record DependencyVersionModel
{
    /// <summary>
    /// Dependency version ID
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// Dependency root ID
    /// </summary>
    public long DependencyId { get; set; }

    /// <summary>
    /// File ID (identifies the dependency file physical name)
    /// </summary>
    public Guid FileId { get; set; }

    /// <summary>
    /// Current version number
    /// </summary>
    public string? Version { get; set; }

    /// <summary>
    /// Used license
    /// </summary>
    public string? License { get; set; }

    /// <summary>
    /// List of all authors responsible for the development
    /// </summary>
    public IEnumerable<string>? Authors { get; set; }
}
