using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Core.Models.History;

namespace GalmeRo.Workflows.Core.Workflows;

/// <summary>
/// Writes the run-level history: one start record and, per instance, end and error entries keyed by
/// the instance id.
/// </summary>
public interface IWorkflowChronicler
{
    /// <summary>
    /// Записывает информацию о старте процесса.
    /// </summary>
    /// <param name="model">Класс, содержащий информацию о старте процесса.</param>
    Task LogWorkflowStartAsync(WorkflowHistoryModelStart model);

    /// <summary>
    /// Записывает информацию об окончании процесса.
    /// </summary>
    /// <param name="workflowInstanceId">Уникальный идентификатор экземпляра процесса.</param>
    /// <param name="status">Статус выполнения процесса.</param>
    /// <param name="comment">Дополнительная информация.</param>
    Task LogWorkflowEndAsync(Guid workflowInstanceId, WorkflowStatuses status, string comment);

    /// <summary>
    /// Записывает информацию об ошибке выполнения процесса.
    /// </summary>
    /// <param name="workflowInstanceId">Уникальный идентификатор экземпляра процесса.</param>
    /// <param name="message">Текст ошибки.</param>
    Task LogWorkflowErrorAsync(Guid workflowInstanceId, string message);
}
