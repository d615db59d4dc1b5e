/*
 * This init-only record describes one parameter's access check result: its id, name and source
 * type, plus the owning activity when one is set.
 */
using GalmeRo.Workflows.Contracts.Models.Parameters;

namespace GalmeRo.Workflows.Core.Models.Validation;

/// <summary>
/// Provides a success result
/// </summary>
public sealed record ActivityParameterAccessValidationResult
{
    public Guid ParameterId { get; init; } = Guid.Empty;
    public string ParameterName { get; init; }
    public ParameterSourceTypes SourceType { get; init; }
    public Guid? ActivityId { get; init; } = null;
    public string? ActivityName { get; init; } = null;
}
