namespace GalmeRo.Workflows.Contracts.Models;

/// <summary>
/// Группа активности для отрисовки в приложении "Дизайнер"
/// </summary>
public enum ActivityUiGroup
{
    /// <summary>
    /// Неопределенная группа
    /// </summary>
    Undefined = 0,
    /// <summary>
    /// Базовая группа
    /// </summary>
    Base = 1,
    /// <summary>
    /// Очередь
    /// </summary>
    Queue = 2,
    /// <summary>
    /// Почта
    /// </summary>
    Mail = 3,
    /// <summary>
    /// Пользовательская группа
    /// </summary>
    Custom = 4,
    /// <summary>
    /// Шлюзы
    /// </summary>
    Gateway = 5,
}
