using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using GalmeRo.Workflows.Contracts.Models.Parameters;

namespace GalmeRo.Workflows.Contracts.Models.Activitites;

/// <summary>
/// Интерфейс исполняемой активности
/// </summary>
public interface IActivityImplementation
{
    /// <summary>
    /// Поведение активности
    /// </summary>
    ActivityBehaviors Behavior { get; }

    /// <summary>
    /// Идентификатор блока/активности
    /// </summary>
    Guid Id { get; set; }
    /// <summary>
    /// Уникальное имя внутри пользовательского блока
    /// </summary>
    string UniqueName { get; }

    /// <summary>
    /// Имя блока/активности
    /// </summary>
    string Name { get; set; }

    /// <summary>
    /// Описание блока/активности
    /// </summary>
    string Description { get; set; }

    /// <summary>
    /// Интерфейс активности. Содержит список параметров и результатов
    /// </summary>
    ActivityInterface ActivityInterface { get; }

    /// <summary>
    /// Интерфейс блока. Содержит список возможных выходов из блока
    /// </summary>
    BlockInterface BlockInterface { get; }

    /// <summary>
    /// Контекст исполнения активности
    /// </summary>
    MasterWorkflowContext WorkflowContext { get; }
    /// <summary>
    /// Инизиализирует внутренние параметры активности
    /// </summary>
    /// <param name="model">Активность воркфлоу</param>
    /// <param name="context">Контекст исполнения</param>
    void Init(ActivityModel model, MasterWorkflowContext context);
    /// <summary>
    /// Выполняет действия активности по обработке входных параметров и формирования результата
    /// </summary>
    /// <param name="parameters">Список параметров</param>
    /// <param name="results">Словарь запрашиваемых результатов других блоков</param>
    /// <param name="cancellationToken">Токен отмены выполнения</param>
    Task<List<ActivityResult>> HandleAsync(List<ActivityParameter> parameters, Dictionary<Guid, List<ActivityResult>> results, CancellationToken cancellationToken);

}
