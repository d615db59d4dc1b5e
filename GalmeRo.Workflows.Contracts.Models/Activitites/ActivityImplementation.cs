using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using GalmeRo.Workflows.Contracts.Models.DataAccess;
using GalmeRo.Workflows.Contracts.Models.Enums;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Contracts.Models.Presentation;
using GalmeRo.Workflows.Contracts.Services;

namespace GalmeRo.Workflows.Contracts.Models.Activitites;

/// <summary>
/// Базовый класс по умолчанию для реализации активности
/// </summary>
public abstract class ActivityImplementation : IActivityImplementation
{
    /// <summary>
    /// Контекст исполнения активности
    /// </summary>
    private MasterWorkflowContext _workflowContext;

    /// <summary>
    /// Поведение активности
    /// </summary>
    public ActivityBehaviors Behavior => ActivityBehaviors.Regular;

    /// <summary>
    /// Уникальное имя внутри пользовательского блока
    /// </summary>
    public string UniqueName => GetType().FullName;

    /// <summary>
    /// Идентификатор блока/активности
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    /// Имя блока/активности
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Описание блока/активности
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Интерфейс активности. Содержит список параметров и результатов
    /// </summary>
    public virtual ActivityInterface ActivityInterface =>
        new()
        {
            Parameters = [],
            Results = []
        };

    /// <summary>
    /// Интерфейс блока. Содержит список возможных выходов из блока
    /// </summary>
    public virtual BlockInterface BlockInterface => ErrorHandlingBlockInterface;

    /// <summary>
    /// Контекст исполнения активности
    /// </summary>
    public MasterWorkflowContext WorkflowContext => _workflowContext;

    /// <summary>
    /// Предоставляет доступ к хранилищу базы данных
    /// </summary>
    public IMasterDataAccessService MasterDataService { get; set; }

    /// <summary>
    /// Инициализирует внутренние параметры активности
    /// </summary>
    /// <param name="model">Активность воркфлоу</param>
    /// <param name="context">Контекст исполнения</param>
    public void Init(ActivityModel model, MasterWorkflowContext context)
    {
        // Copies only the identity fields from the model; the activity keeps no other reference to
        // the model after Init.
        Id = model.Id;
        Name = model.Name;
        Description = model.Description;
        // The context is stored privately and exposed read-only through WorkflowContext, so Init
        // is the only way to set it.
        _workflowContext = context;
    }

    /// <summary>
    /// Выполняет действия активности по обработке входных параметров и формирования результата
    /// </summary>
    /// <param name="parameters">Список параметров</param>
    /// <param name="results">Словарь запрашиваемых результатов других блоков</param>
    /// <param name="cancellationToken">Токен отмены выполнения</param>
    public virtual async Task<List<ActivityResult>> HandleAsync(List<ActivityParameter> parameters, Dictionary<Guid, List<ActivityResult>> results, CancellationToken cancellationToken)
    {
        // Awaiting a completed task keeps the method async, so the exception below surfaces
        // through the returned task rather than being thrown synchronously.
        await Task.CompletedTask;
        // Subclasses must override HandleAsync; calling the base version always faults the task
        // with NotImplementedException.
        throw new NotImplementedException("Handler is not implemented");
    }

    /// <summary>
    /// Интерфейс блока по умолчанию: входы сверху, снизу и слева, выход справа
    /// </summary>
    protected static BlockInterface DefaultBlockInterface =>
        new()
        {
            Ports =
            [
                new ActivityPort(ActivityPortAlignment.Top, PortOutcomes.InTop),
                new ActivityPort(ActivityPortAlignment.Bottom, PortOutcomes.InBottom),
                new ActivityPort(ActivityPortAlignment.Left, PortOutcomes.InLeft),
                new ActivityPort(ActivityPortAlignment.Right, PortOutcomes.Out)
            ],
            HasErrorPath = true,
            PortComposition = PortCompositions.Regular
        };

    /// <summary>
    /// Интерфейс блока с обработкой ошибок: входы сверху и снизу, выход ошибки слева, выход справа
    /// </summary>
    protected static BlockInterface ErrorHandlingBlockInterface =>
        new()
        {
            Ports =
            [
                new ActivityPort(ActivityPortAlignment.Top, PortOutcomes.InTop),
                new ActivityPort(ActivityPortAlignment.Bottom, PortOutcomes.InBottom),
                new ActivityPort(ActivityPortAlignment.Left, PortOutcomes.Failed),
                new ActivityPort(ActivityPortAlignment.Right, PortOutcomes.Out)
            ],
            HasErrorPath = true,
            PortComposition = PortCompositions.Conditional
        };
}
