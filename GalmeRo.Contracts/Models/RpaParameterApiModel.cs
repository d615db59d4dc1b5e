using System.ComponentModel.DataAnnotations;

namespace GalmeRo.Contracts.Models;

/// <summary>
/// The editable fields of an RPA parameter, shared by its details responses.
/// </summary>
public abstract class RpaParameterApiModel
{
    /// <summary>
    /// Defaults to "Text" when a payload leaves the type out.
    /// </summary>
    public string Type { get; set; } = "Text";

    [Required]
    public string Key { get; set; }

    public string Description { get; set; }

    public string Value { get; set; }

    public long? AccessGroupId { get; set; }
}
