namespace GalmeRo.Workflows.Contracts.Models.Enums;

/// <summary>
/// Тип контрола для параметризации активности
/// </summary>
public enum ControlType
{
    /// <summary>
    /// No explicit values, so members are numbered from zero in this order; inserting one renumbers
    /// all that follow.
    /// </summary>
    AdvancedText,
    CheckBox,
    ChildTaskInfo,
    Combobox,
    Condition,
    DatePicker,
    Filter,
    MultilinePlainText,
    MultisourcePicker,
    PlainNumber,
    PlainText,
    RichText,
    SecureText
}
