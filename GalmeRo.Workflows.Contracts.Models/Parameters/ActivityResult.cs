using System;
using System.Text.Json.Serialization;

namespace GalmeRo.Workflows.Contracts.Models.Parameters;

/// <summary>
/// Describes a tuple type which contains a result of a run activity.
/// </summary>
public sealed record ActivityResult
{
    /// <summary>
    /// Initializes a new empty instance of <see cref="ActivityResult" />.
    /// </summary>
    public ActivityResult()
    {
        // Name is set to empty rather than left null, so a default-built result still satisfies
        // the non-nullable string contract and compares equal to other empty results.
        Name = string.Empty;
        Type = ActivityDataTypes.Undefined;
        // A null Value means no result value was produced; Type stays Undefined until one is set.
        Value = null;
    }
    
    /// <summary>
    /// Initializes a new instance of <see cref="ActivityResult" />.
    /// </summary>
    /// <param name="name">Name of the result.</param>
    /// <param name="type">Type of the result value.</param>
    /// <param name="value">The result value.</param>
    public ActivityResult(string name, ActivityDataTypes type, string? value = default!)
    {
        Name = name;
        Type = type;
        // Value may be null even when a name and type are given, since the parameter defaults to
        // null.
        Value = value;
    }

    /// <summary>
    /// Name of the result.
    /// </summary>
    public string Name { get; set; }
    
    /// <summary>
    /// The result value.
    /// </summary>
    public string? Value { get; set; }
    
    /// <summary>
    /// The result value type.
    /// </summary>
    public ActivityDataTypes Type { get; set; }
}
