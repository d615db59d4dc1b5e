namespace GalmeRo.BusinessLogic.Abstractions.Models.Dependencies;

/// <summary>
/// Summary form of the dependency
/// </summary>
public record DependencySummaryModel
{
    /// <summary>
    /// ID
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// Title
    /// </summary>
    public string? Title { get; set; }

    /// <summary>
    /// Description
    /// </summary>
    public string? Description { get; set; }

    /// <summary>
    /// Last version
    /// </summary>
    public string? LastVersion { get; set; }

    /// <summary>
    /// Tags
    /// </summary>
    public IEnumerable<string>? Tags { get; set; }
}
