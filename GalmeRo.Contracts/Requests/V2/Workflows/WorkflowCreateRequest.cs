using System.ComponentModel.DataAnnotations;

using GalmeRo.Contracts.Models;
using GalmeRo.Workflows.Contracts;

namespace GalmeRo.Contracts.Requests.V2.Workflows;

/// <summary>
/// Represents a request for updating a <see cref="Workflow"/> entity.
/// </summary>
public sealed record WorkflowUpdateRequest : WorkflowApiModel
{
}

/// <summary>
/// Represents a parameter item in a workflow API request or response.
/// </summary>
public record WorkflowRunParameterApiItem
{
    /// <summary>
    /// Gets the name of the User defined parameter.
    /// </summary>
    /// <example>simple-param-name</example>
    [Required(ErrorMessage = "Name is required")]
    [MinLength(1, ErrorMessage = "Name cannot be empty")]
    public required string Name { get; set; }

    /// <summary>
    /// Gets the value type of the parameter.
    /// </summary>
    /// <example>String</example>
    [Required(ErrorMessage = "Type is required")]
    public required WorkflowRunParameter Type { get; set; }

    /// <summary>
    /// Gets the actual parameter value.
    /// </summary>
    /// <example>simple-param-value</example>
    public required string Value { get; set; }
}
