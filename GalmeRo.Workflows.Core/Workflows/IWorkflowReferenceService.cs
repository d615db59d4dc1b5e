using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Core.Data.Models;
using GalmeRo.Workflows.Core.Models.Validation;

namespace GalmeRo.Workflows.Core.Workflows;

/// <summary>
/// Checks and collects links between tasks whose parameters come from other tasks' results.
/// </summary>
public interface IWorkflowReferenceService
{
    /// <summary>
    /// Выполняет проверку доступности всех связанных параметров для пользователей указанной группы.
    /// </summary>
    /// <param name="activitySequence">Последовательность исполнения активити.</param>
    /// <param name="targetAccessGroupId">Целевая группа доступа.</param>
    /// <param name="cancellationToken">Токен отмены выполнения.</param>
    /// <returns>Коллекция обнаруженных проблем.</returns>

    Task<List<ActivityParameterAccessValidationResult>> ValidateAccessGroupsAsync(
        ActivitySequenceModel activitySequence,
        long targetAccessGroupId,
        CancellationToken cancellationToken);

    /// <summary>
    /// Выполняет поиск всех ссылок на источник параметров.
    /// </summary>
    /// <param name="activitySequence">Последовательность исполнения активити.</param>
    /// <param name="workflowId">Идентификатор процесса.</param>
    /// <returns>Коллекция ссылок на активити-источники параметров.</returns>
    List<WorkflowParameterSourceReference> ExtractParameters(ActivitySequenceModel activitySequence, long workflowId);
}
