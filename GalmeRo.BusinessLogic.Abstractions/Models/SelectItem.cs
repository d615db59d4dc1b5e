/*
 * Record for a selectable option: display text, value, disabled flag and an optional access group
 * id.
 */
using System.Diagnostics.CodeAnalysis;

namespace GalmeRo.BusinessLogic.Abstractions.Models;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public record SelectItem
{
    public string? Text { get; set; }
    public string? Value { get; set; }
    public bool Disabled { get; set; }

    public long? AccessGroupId { get; set; }
}
