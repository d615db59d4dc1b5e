/*
 * Lets int, double and their nullable forms be read from either JSON numbers or numeric strings,
 * and writes every value back as a string. A string that fails to parse, or any other token,
 * becomes 0 for the non-nullable types and null for the nullable ones. Strings are parsed with the
 * current culture.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GalmeRo.Common.JsonConverters;

public class StringToNumberConverter : JsonConverter<object>
{
    public override bool CanConvert(Type typeToConvert)
    {
        return typeToConvert == typeof(int) || typeToConvert == typeof(double) || typeToConvert == typeof(int?) || typeToConvert == typeof(double?);
    }
    
    public override object Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (typeToConvert == typeof(double?))
        {
            // If the string does not parse, the when guard fails and the arm falls through to
            // null.
            return reader.TokenType switch
            {
                JsonTokenType.String when double.TryParse(reader.GetString(), out var value) => value,
                JsonTokenType.Number => reader.GetDouble(),
                _ => null
            };
        }
        else if (typeToConvert == typeof(double))
        {
            return reader.TokenType switch
            {
                JsonTokenType.String => double.TryParse(reader.GetString(), out var value) ? value : 0d,
                JsonTokenType.Number => reader.GetDouble(),
                _ => (object)0
            };
        }
        else if (typeToConvert == typeof(int))
        {
            return reader.TokenType switch
            {
                JsonTokenType.String when int.TryParse(reader.GetString(), out int value) => value,
                JsonTokenType.Number => reader.GetInt32(),
                _ => 0
            };
        }
        else if (typeToConvert == typeof(int?))
        {
            return reader.TokenType switch
            {
                JsonTokenType.String when int.TryParse(reader.GetString(), out int value) => value,
                JsonTokenType.Number => reader.GetInt32(),
                _ => null
            };
        }
        else
        {
            // Fallback for any other target type: the value is returned through
            // JsonElement.ToString, which gives raw JSON text for objects and arrays.
            using var document = JsonDocument.ParseValue(ref reader);
            return document.RootElement.Clone().ToString();
        }
    }

    public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options)
    {
        // Numbers are written as JSON strings, so 42 becomes "42", and a null value writes a JSON
        // null.
        writer.WriteStringValue(value != null ? value.ToString() : null);
    }
}
