namespace GalmeRo.Workflows.Contracts.Models.Parameters;

/// <summary>
/// Defines comparison of result for use with branching activities.
/// </summary>
public sealed record ComparisonParameter
{
    /// <summary>
    /// Defines the activity and result to compare.
    /// </summary>
    public ActivityResultParameter ActivityResult { get; set; } = null!;
    
    /// <summary>
    /// Defines the comparison operator used in comparison.
    /// </summary>
    public ComparisonOperators ComparisonOperator { get; set; }
    
    /// <summary>
    /// Defines the value the activity result is compared with.
    /// </summary>
    public string ComparisonValue { get; set; }
}
