namespace GalmeRo.Workflows.Contracts.Models;

/// <summary>
/// Поведение активности
/// </summary>
public enum ActivityBehaviors
{
    /// <summary>
    /// Неопределенное поведение активности
    /// </summary>
    Undefined = 0,

    /// <summary>
    /// Обычное поведение активности
    /// </summary>
    Regular,

    /// <summary>
    /// Составное поведение активности
    /// </summary>
    Composite,

    /// <summary>
    /// Блокирующее поведение активности
    /// </summary>
    Blocking,

    /// <summary>
    /// Поведение ожидания окончания других активностей
    /// </summary>
    Merge,
    /// <summary>
    /// Поведение синхронизации других активностей
    /// </summary>
    Sync
}
