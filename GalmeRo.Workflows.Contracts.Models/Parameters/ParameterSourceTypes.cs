namespace GalmeRo.Workflows.Contracts.Models.Parameters;

/// <summary>
/// Перечень источников получения данных для заполнения результата активности
/// </summary>
public enum ParameterSourceTypes
{
    /// <summary>
    /// Zero means no source chosen; every other member has an explicit value, so saved workflows
    /// keep their meaning when members are added.
    /// </summary>
    Undefined = 0,
    /// <summary>
    /// Значение
    /// </summary>
    Value = 1,
    /// <summary>
    /// Результат активности
    /// </summary>
    ActivityResult = 2,
    /// <summary>
    /// Оператор сравнения
    /// </summary>
    Comparison = 3,
    /// <summary>
    /// Параметр роботизированного процесса
    /// </summary>
    RpaParameter = 4,
    /// <summary>
    /// Описание работы
    /// </summary>
    WorkDefinition = 5,
    /// <summary>
    /// Планировщик
    /// </summary>
    Scheduler = 6,
    /// <summary>
    /// Описание расписания
    /// </summary>
    ScheduleDefinition = 7,
    /// <summary>
    /// Рабочая очередь
    /// </summary>
    WorkQueue = 8,
    /// <summary>
    /// Группа доступа
    /// </summary>
    AccessGroup = 9,
    /// <summary>
    /// Очередь данных
    /// </summary>
    DataQueue = 10,
    /// <summary>
    /// Статус элемента очереди данных
    /// </summary>
    DataQueueItemStatus = 11,
    /// <summary>
    /// Приоритет элемента очереди данных
    /// </summary>
    DataQueueItemPriority = 12,
    /// <summary>
    /// Фильтр писем
    /// </summary> 
    EmailFilter = 13,
    /// <summary>
    /// HTTP метод запроса
    /// </summary>
    HttpRequestMethod = 14,
    /// <summary>
    /// Тип контента запроса
    /// </summary>
    HttpRequestContentType = 15,
    /// <summary>
    /// Активность счетчик
    /// </summary>
    CounterActivity = 16,
    /// <summary>
    /// Параметр воркфлоу
    /// </summary>
    WorkflowParameter = 17,
    /// <summary>
    /// Каталоги на почтовом сервере для поиска входящих сообщений
    /// </summary>
    PostServerFolders = 18,
    /// <summary>
    /// Любой почтовый аккаунт
    /// </summary>
    MailAccount = 19,
    /// <summary>
    /// Учетная запись SMTP (исходящая почта)
    /// </summary>
    SMTPMailAccount = 20,
    /// <summary>
    /// Учетная запись IMAP (входящая почта)
    /// </summary>
    IMAPMailAccount = 21
}
