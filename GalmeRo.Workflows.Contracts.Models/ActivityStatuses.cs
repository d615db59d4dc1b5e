namespace GalmeRo.Workflows.Contracts.Models;

/// <summary>
/// Статус активности
/// </summary>
public enum ActivityStatuses
{
    /// <summary>
    /// Неопределенный статус активности
    /// </summary>
    Undefined = 0,
    /// <summary>
    /// Активность находится в состоянии "Готово"
    /// </summary>
    Ready,
    /// <summary>
    /// Активность находится в состоянии "Запущено"
    /// </summary>
    Started,
    /// <summary>
    /// Активность находится в состоянии "Успех"
    /// </summary>
    Succeed,
    /// <summary>
    /// Активность находится в состоянии "Ожидается завершение зависимых"
    /// </summary>
    Blocked,
    /// <summary>
    /// Активность находится в состоянии "Ошибка"
    /// </summary>
    Failed
}
