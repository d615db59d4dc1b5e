namespace GalmeRo.BusinessLogic.Abstractions.Models.Dependencies;

/// <summary>
/// Model used to list dependencies
/// </summary>
public record DependenciesListModel
{
    /// <summary>
    /// List of all dependencies
    /// </summary>
    public List<DependencySummaryModel>? Dependencies { get; set; }
}
