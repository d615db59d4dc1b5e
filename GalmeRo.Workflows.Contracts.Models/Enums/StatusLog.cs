namespace GalmeRo.Workflows.Contracts.Models.Enums;
/// <summary>
/// Тип протоколирования операций для блока
/// </summary>
public enum StatusLog
{
    /// <summary>
    /// Протоколировать всегда
    /// </summary>
    LogAlways,
    /// <summary>
    /// Не протоколировать
    /// </summary>
    NotLogging = 2,
    /// <summary>
    /// Расширенное протоколирование
    /// </summary>
    ExtendedLogging = 3
}
