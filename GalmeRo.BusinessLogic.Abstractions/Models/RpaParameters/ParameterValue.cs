/*
 * Holds a parameter value plus AuthLogin and AuthPassword, each of which may be null.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.RpaParameters;

public sealed record ParameterValue
{
    public string? Value { get; set; }
    public string? AuthLogin { get; set; }
    public string? AuthPassword { get; set; }
}
