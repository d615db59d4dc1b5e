using System;

namespace GalmeRo.Workflows.Contracts.Models.Parameters;

/// <summary>
/// The result of given activity with the result name.
/// </summary>
public sealed record ActivityResultParameter
{
    /// <summary>
    /// The unique identifier of activity.
    /// </summary>
    public Guid ActivityId { get; set; }

    /// <summary>
    /// The name of return value - result.
    /// </summary>
    public string ResultName { get; set; }
}
