using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Core.Models.Logs;

namespace GalmeRo.Workflows.Core.Workflows;

/// <summary>
/// Writes the per-task journal for a run, keyed by task id and process instance id together.
/// </summary>
public interface IWorkflowLogger
{
    /// <summary>
    /// Записывает информацию о начале выполнения задачи.
    /// </summary>
    /// <param name="model">Класс, содержащий информацию о начале выполнения задачи.</param>
    Task LogActivityStartAsync(WorkflowLogModelStart model);

    /// <summary>
    /// Записывает информацию об окончании выполнения задачи.
    /// </summary>
    /// <param name="activityId">Идентификатор задачи.</param>
    /// <param name="instanceId">Уникальный идентификатор экземпляра процесса.</param>
    /// <param name="result">Коллекция параметров с результатом выполнения задачи.</param>
    /// <param name="comment">Дополнительная информация.</param>
    /// <param name="ignoreEndDate">Признак необходимости игнорирования того факта, что задача еще уже была завершена, и не изменять ее конечную дату.</param>
    Task LogActivityEndAsync(Guid activityId, Guid instanceId, List<ActivityResult> result, string comment, bool ignoreEndDate = false);

    /// <summary>
    /// Записывает информацию об ошибке выполнения задачи.
    /// </summary>
    /// <param name="activityId">Идентификатор задачи.</param>
    /// <param name="instanceId">Уникальный идентификатор экземпляра процесса.</param>
    /// <param name="message">Текст ошибки.</param>
    Task LogActivityErrorAsync(Guid activityId, Guid instanceId, string message);
}
