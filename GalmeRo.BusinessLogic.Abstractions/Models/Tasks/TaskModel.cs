namespace GalmeRo.BusinessLogic.Abstractions.Models.Tasks;

/// <summary>
///     Модель задания
/// </summary>
public record TaskModel
{
    /// <summary>
    /// Идентификатор задания
    /// </summary>
    public int Id { get; set; }
    
    /// <summary>
    /// Наименование
    /// </summary>
    public string Name { get; set; }
    
    /// <summary>
    /// Описание
    /// </summary>
    public string Description { get; set; }
    
    /// <summary>
    /// Идентификатор проекта
    /// </summary>
    public int ProjectId { get; set; }
    
    /// <summary>
    /// Идентификатор используемой версии проекта
    /// </summary>
    public int? UsedProjectVersionId { get; set; }
    
    /// <summary>
    /// Идентификатор очереди задач
    /// </summary>
    public int? TaskQueueId { get; set; }
    
    /// <summary>
    /// Максимальное кол-во необработанных элементов очереди задач
    /// </summary>
    public int? TaskQueueMaxUnhandledElements { get; set; }
    
    /// <summary>
    /// Таймаут очереди задач
    /// </summary>
    public int? TaskQueueStartTimeout { get; set; }
    
    /// <summary>
    /// Таймаут выполнения
    /// </summary>
    public int? ExecutionTimeout { get; set; }
    
    /// <summary>
    /// Повторяемость
    /// </summary>
    public bool IsRepeatable { get; set; }
    
    /// <summary>
    /// Признак детального сбора данных логирования
    /// </summary>
    public bool IsDetailedLog { get; set; }

    /// <summary>
    /// Признак удалённости записи
    /// </summary>
    public bool IsDeleted { get; set; }
    
    /// <summary>
    /// Создание сессии для работы
    /// </summary>
    public bool CreateSession { get; set; }
    
    /// <summary>
    /// Идентификатор группы
    /// </summary>
    public int? GroupId { get; set; }

    /// <summary>
    /// Группы ресурсов для запуска работ
    /// </summary>
    public string Groups { get; set; }
    
    /// <summary>
    /// Агенты, за которыми закреплена работа
    /// </summary>
    public List<int> AgentIds { get; set; }
    
    /// <summary>
    /// Группы агентов ресурсов, за которыми закреплена работа
    /// </summary>
    public List<int> AgentGroupIds { get; set; }
    
    /// <summary>
    /// Группы ресурсов, за которыми закреплена работа
    /// </summary>
    public List<int> GroupIds { get; set; }

    /// <summary>
    /// Параметры задания и их значения
    /// </summary>
    public List<TaskParamModel> TaskParams { get; set; }

    /// <summary>
    /// модель задания
    /// </summary>
    public TaskModel()
    {
        // The lists start empty rather than null, so callers can add to or enumerate them on a new
        // model without a null check. TaskModelEdit and TaskModelNew get the same starting state
        // through this constructor. A copy made with a record "with" expression does not run it:
        // the copy keeps the same list instances, so adding to one model's list also changes the
        // other's.
        AgentIds = [];
        AgentGroupIds = [];
        GroupIds = [];
        // An empty TaskParams means the task sends no parameter values, and a model built this way
        // has no parameters until they are added.
        TaskParams = new List<TaskParamModel>();
    }
}
