using GalmeRo.Common.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Models.Dependencies;

/// <summary>
/// Information about a dependency
/// </summary>
public record DependencyModel
{
    /// <summary>
    /// ID
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// Dependency type
    /// </summary>
    public FileType FileType { get; set; }

    /// <summary>
    /// Assembly or package name
    /// </summary>
    public string? Name { get; set; }

    /// <summary>
    /// Description
    /// </summary>
    public string? Description { get; set; }

    /// <summary>
    /// Tags (used for library organisation)
    /// </summary>
    public List<string> Tags { get; set; } = [];
}
