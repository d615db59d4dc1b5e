namespace GalmeRo.EventHandling.Contracts.Models;

/// <summary>
/// One parameter passed to the started work or workflow. Type is "Number", "Bool", "DateTime" or
/// anything else for text; ParameterValue holds the value as text.
/// </summary>
public class EventActionParameterModel
{
    public string? Name { get; set; }

    public string? Type { get; set; }

    public string? ParameterValue { get; set; }

    public long? RpaParameterId { get; set; }
}
