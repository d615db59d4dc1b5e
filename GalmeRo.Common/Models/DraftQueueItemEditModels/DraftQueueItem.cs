/*
 * Describes one editable property for a form. ValueType holds a .NET type name, which selects the
 * HTML input type and decides how Value is turned into a string or a bool for that input.
 * ToStringValue always calls Value.ToString(), and ToBooleanValue does so for boolean items, so
 * Value must be set first.
 */
using System;
using System.Text.Json.Serialization;

namespace GalmeRo.Common.Models.DraftQueueItemEditModels;

/// <summary>
/// Данные о свойстве субъекта.
/// </summary>
public class DraftQueueItem
{
    public string Id { get; set; }

    /// <summary>
    /// Serialized under the JSON name Type.
    /// </summary>
    [JsonPropertyName("Type")]
    public string ValueType { get; set; }

    public string DisplayName { get; set; }

    public object Value { get; set; }

    public bool Editable { get; set; }

    public string ToStringValue()
    {
        if (ValueType == FormTypes.DateType)
        {
            // Parses with the current UI culture's date format and writes the result as
            // yyyy-MM-ddTHH:mm, the form a datetime-local input takes. Seconds are dropped
            // (14:30:59 becomes T14:30), and an unparsable value yields an empty string.
            return DateTime.TryParse(Value.ToString(), System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat,
                out var parsedDateValue) switch
            {
                false => "",
                _ => parsedDateValue.ToString("yyyy-MM-ddTHH:mm")
            };
        }

        return Value.ToString();
    }

    public bool ToBooleanValue()
    {
        if (ValueType == FormTypes.BooleanType)
        {
            // bool.TryParse accepts only true or false, in any letter case; any other text gives
            // false, as do all non-boolean types.
            return bool.TryParse(Value.ToString(), out var parsedValue) && parsedValue;
        }

        return false;
    }

    /// <summary>
    /// Получение типа для создания HTML input элемента для корректной работы в залисимости от параметра
    /// </summary>
    [JsonIgnore]
    public string HtmlType => ValueType switch
    {
        FormTypes.NumericType => FormHtmlTypes.Number,
        FormTypes.StringType => FormHtmlTypes.Text,
        FormTypes.BooleanType => FormHtmlTypes.Checkbox,
        FormTypes.DateType => FormHtmlTypes.DateTimeLocal,
        _ => FormHtmlTypes.Text
    };

    [JsonIgnore]
    public bool IsString => ValueType == FormTypes.StringType;

    [JsonIgnore]
    public bool IsNumeric => ValueType == FormTypes.NumericType;

    [JsonIgnore]
    public bool IsBoolean => ValueType == FormTypes.BooleanType;

    [JsonIgnore]
    public bool IsDateTime => ValueType == FormTypes.DateType;


    /// <summary>
    /// Values for the HTML input type attribute.
    /// </summary>
    private static class FormHtmlTypes
    {
        public const string Text = "text";
        public const string Number = "number";
        public const string Checkbox = "checkbox";
        public const string DateTimeLocal = "datetime-local";
    }

    /// <summary>
    /// Full .NET type names. Only System.Int32 counts as numeric, so other number types fall back
    /// to a text input.
    /// </summary>
    public static class FormTypes
    {
        public const string StringType = "System.String";
        public const string NumericType = "System.Int32";
        public const string BooleanType = "System.Boolean";
        public const string DateType = "System.DateTime";
    }
}
