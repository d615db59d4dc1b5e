namespace GalmeRo.Workflows.Contracts.Models;

/// <summary>
/// Тип запуска воркфлоу
/// </summary>
public enum WorkflowStartTypes
{
    /// <summary>
    /// Неопределенный статус
    /// </summary>
    Undefined = 0,
    /// <summary>
    /// Ручной запуск
    /// </summary>
    Manually = 10,
    /// <summary>
    /// Запуск по расписанию
    /// </summary>
    Scheduler = 20,
    /// <summary>
    /// Запуск по api
    /// </summary>
    Api = 30,
    /// <summary>
    /// Запуск из хранилища данных (обработчиком события)
    /// </summary>
    FromDataStorage = 40,
}
