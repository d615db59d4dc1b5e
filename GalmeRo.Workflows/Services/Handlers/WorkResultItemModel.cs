/*
 * Holds one named result value from a work run and maps its .NET type name to an activity data
 * type, falling back to Text for anything unmatched or null.
 */
using GalmeRo.Workflows.Contracts.Models.Parameters;

namespace GalmeRo.Workflows.Services.Handlers;

public record WorkResultItemModel(string Name, string? Value, string? DataType, int? DelayLoadedDataId)
{
    public ActivityDataTypes ActivityDataType => DataType switch
    {
        "System.String" => ActivityDataTypes.Text,
        "System.Int32" => ActivityDataTypes.Number,
        "System.Boolean" => ActivityDataTypes.Bool,
        "System.DateTime" => ActivityDataTypes.DateTime,
        _ => ActivityDataTypes.Text
    };
}
