namespace GalmeRo.Workflows.Contracts.Models;

/// <summary>
/// Статус воркфлоу модели
/// </summary>
public enum WorkflowStatuses
{
    /// <summary>
    /// Неопределенный статус воркфлоу
    /// </summary>
    Undefined = 0,
    /// <summary>
    /// Модель воркфлоу находится в недействительном состоянии.
    /// Ее нельзя выполнить, модель может находиться в состоянии разработки
    /// </summary>
    NotActive = 10,
    /// <summary>
    /// Модель воркфлоу находится в состоянии выполнения
    /// </summary>
    InProgress = 20,
    /// <summary>
    /// Модель воркфлоу завершилась с ошибкой
    /// </summary>
    Failed = 30,
    /// <summary>
    /// Модель воркфлоу успешно выполнена
    /// </summary>
    Succeed = 40,
    /// <summary>
    /// Выполнение модели воркфлоу было отменено
    /// </summary>
    Canceled = 50,
    /// <summary>
    /// Модель воркфлоу превысила допустимое время выполнения
    /// </summary>
    TimedOut = 60
}
