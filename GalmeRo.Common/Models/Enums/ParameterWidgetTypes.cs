/*
 * Which input widget edits a parameter; Undefined is zero, the default.
 */
namespace GalmeRo.Common.Models.Enums;

public enum ParameterWidgetTypes
{
    Undefined,
    Combobox,
    PlainText,
    RichText,
    SecureText,
    PlainNumber,
    Checkbox,
    DatePicker,
    Condition,
}
