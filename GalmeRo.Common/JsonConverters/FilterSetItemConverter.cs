/*
 * Reads and writes FilterSetItem as a flat JSON object by hand. Read walks the tokens of one
 * object, assigns the known property names by exact, case-sensitive match and skips every other
 * property. Write emits every property as a JSON string, so Id and FilterSetId round-trip as
 * quoted numbers that Read parses back. Value is always kept as text.
 */
using GalmeRo.Common.Models.Entities;
using System.Buffers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GalmeRo.Common.JsonConverters;

public class FilterSetItemConverter : JsonConverter<FilterSetItem>
{
    public override bool CanConvert(Type typeToConvert)
    {
        return typeToConvert == typeof(FilterSetItem);
    }
    
    public override FilterSetItem Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // The serializer must call Read with the reader positioned on the object's opening brace.
        if (reader.TokenType != JsonTokenType.StartObject)
        {
            throw new JsonException("Expected StartObject token");
        }

        FilterSetItem result = new FilterSetItem();

        while (reader.Read())
        {
            if (reader.TokenType == JsonTokenType.EndObject)
            {
                return result;
            }

            if (reader.TokenType != JsonTokenType.PropertyName)
            {
                throw new JsonException("Expected PropertyName token");
            }

            string propertyName = reader.GetString();
            // Each property needs exactly one Read to move from its name to its value.
            reader.Read(); // Move to value

            switch (propertyName)
            {
                case "Id":
                    // Id and FilterSetId must arrive as JSON strings, because GetString throws on
                    // a numeric token. Text that does not parse becomes 0: "12" gives 12, while
                    // "abc" gives 0.
                    result.Id = int.TryParse(reader.GetString(), out int id) ? id : 0;
                    break;
                case "FilterSetId":
                    result.FilterSetId = int.TryParse(reader.GetString(), out int filterSetId) ? filterSetId : 0;
                    break;
                case "ConditionOperator":
                    result.ConditionOperator = reader.GetString();
                    break;
                case "DisplayName":
                    result.DisplayName = reader.GetString();
                    break;
                case "EnumNames":
                    result.EnumNames = reader.GetString();
                    break;
                case "FullName":
                    result.FullName = reader.GetString();
                    break;
                case "TypeName":
                    result.TypeName = reader.GetString();
                    break;
                case "Value":
                    result.Value = GetValueToString(reader);
                    break;
                default:
                    // Skip moves past the whole value, including any nested object or array, so
                    // the loop resumes at the next property name.
                    reader.Skip();
                    break;
            }
        }

        // This line is reached only when the input ends before the object's closing brace.
        throw new JsonException("Expected EndObject token");
    }

    /// <summary>
    /// Writes the object that Read takes, with Id and FilterSetId as quoted strings.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, FilterSetItem value, JsonSerializerOptions options)
    {
        writer.WriteStartObject();
        writer.WriteString("Id", value.Id.ToString());
        writer.WriteString("FilterSetId", value.FilterSetId.ToString());
        writer.WriteString("ConditionOperator", value.ConditionOperator);
        writer.WriteString("DisplayName", value.DisplayName);
        writer.WriteString("EnumNames", value.EnumNames);
        writer.WriteString("FullName", value.FullName);
        writer.WriteString("TypeName", value.TypeName);
        writer.WriteString("Value", value.Value);
        writer.WriteEndObject();
    }
    
    /// <summary>
    /// Works on a copy of the reader, which is enough because it only inspects the current token
    /// and never advances. Numbers keep their raw text, so 1.50 stays "1.50". ValueSequence covers
    /// a token that is split across buffer segments. The JSON literals become "true", "false" or
    /// "null".
    /// </summary>
    private static string GetValueToString(Utf8JsonReader reader)
    {
        return reader.TokenType switch
        {
            // Handle different Value types
            JsonTokenType.String => reader.GetString(),
            JsonTokenType.Number => reader.HasValueSequence
                ? Encoding.UTF8.GetString(reader.ValueSequence.ToArray())
                : Encoding.UTF8.GetString(reader.ValueSpan),
            JsonTokenType.True => "true",
            JsonTokenType.False => "false",
            JsonTokenType.Null => "null",
            JsonTokenType.None => "",
            _ => ""
        };
    }
}
