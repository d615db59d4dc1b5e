using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Core.Models.State;

namespace GalmeRo.Workflows.Core.Workflows;

/// <summary>
/// Starts, resumes and cancels process runs; each run and resume returns the final status of the
/// process.
/// </summary>
public interface IMasterWorkflowRunner
{
    /// <summary>
    /// Выполняет процесс.
    /// </summary>
    /// <param name="workflow">Модель процесса.</param>
    /// <param name="startType">Тип запуска процесса.</param>
    /// <param name="cancellationToken">Токен отмены выполнения.</param>
    /// <return>Статус выполнения процесса.</return>
    Task<WorkflowStatuses> RunAsync(MasterWorkflow workflow, WorkflowStartTypes startType, CancellationToken cancellationToken);

    /// <summary>
    /// Выполняет перезапуск процесса.
    /// </summary>
    /// <param name="model">Модель перезапуска процесса.</param>
    /// <param name="workflow">Модель процесса.</param>
    /// <param name="cancellationToken">Токен отмены выполнения.</param>
    /// <return>Статус выполнения процесса.</return>
    Task<WorkflowStatuses> TryResumeWokflowAsync(WorkflowResumeModel model, MasterWorkflow workflow, CancellationToken cancellationToken);

    /// <summary>
    /// Выполняет отмену всех запущенных процессов.
    /// </summary>
    /// <param name="cancellationToken">Токен отмены выполнения.</param>
    Task CancelRunningWorkflowInstancesAsync(CancellationToken cancellationToken);
}
